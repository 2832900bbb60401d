namespace MousePlus
{
    partial class Pet
    {
        /// <summary>
        /// Right-drag gesture: 0 is off, -1 shows the default process's layout, 1 the active one's.
        /// </summary>
        public enum StateRights
        {
            Script = -1,
        }
        /// <summary>
        /// Middle click: 0 is off, -1 shows the default process's layout, 1 the active one's.
        /// </summary>
        public enum StateMiddles
        {
            Default = 1,
        }
    }
}
