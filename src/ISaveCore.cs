using System.Windows.Forms;

namespace MousePlus
{
    /// <summary>
    /// The editing operations of a dialog that saves to the profile.
    /// </summary>
    public interface ISaveCore
    {
        void Refresh(bool delete);
        void Add();
        void Alter();
        void Delete();
        void SaveData(string name, Control control, string group = null);
    }
}
