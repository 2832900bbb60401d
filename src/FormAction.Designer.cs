namespace MousePlus
{
    partial class FormAction
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cellBox2 = new MousePlus.Controls.CellBox();
            this.cellBox1 = new MousePlus.Controls.CellBox();
            this.cellBox3 = new MousePlus.Controls.CellBox();
            this.cellText3 = new MousePlus.Controls.CellText();
            this.cellText2 = new MousePlus.Controls.CellText();
            this.cellText1 = new MousePlus.Controls.CellText();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cellBox2);
            this.panel1.Controls.Add(this.cellBox1);
            this.panel1.Controls.Add(this.cellBox3);
            this.panel1.Controls.Add(this.cellText3);
            this.panel1.Controls.Add(this.cellText2);
            this.panel1.Controls.Add(this.cellText1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1184, 60);
            this.panel1.TabIndex = 6;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 60);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1184, 541);
            this.panel2.TabIndex = 7;
            // 
            // cellBox2
            // 
            this.cellBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cellBox2.BackColor = System.Drawing.Color.DeepSkyBlue;
            this.cellBox2.ColorBack = System.Drawing.Color.SkyBlue;
            this.cellBox2.ColorBorder = System.Drawing.Color.DeepSkyBlue;
            this.cellBox2.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellBox2.Group = null;
            this.cellBox2.Location = new System.Drawing.Point(862, 9);
            this.cellBox2.Margin = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.cellBox2.Name = "cellBox2";
            this.cellBox2.Padding = new System.Windows.Forms.Padding(2);
            this.cellBox2.Size = new System.Drawing.Size(80, 40);
            this.cellBox2.TabIndex = 9;
            this.cellBox2.Title = "删除";
            // 
            // cellBox1
            // 
            this.cellBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cellBox1.BackColor = System.Drawing.Color.DeepSkyBlue;
            this.cellBox1.ColorBack = System.Drawing.Color.SkyBlue;
            this.cellBox1.ColorBorder = System.Drawing.Color.DeepSkyBlue;
            this.cellBox1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellBox1.Group = null;
            this.cellBox1.Location = new System.Drawing.Point(1078, 9);
            this.cellBox1.Margin = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.cellBox1.Name = "cellBox1";
            this.cellBox1.Padding = new System.Windows.Forms.Padding(2);
            this.cellBox1.Size = new System.Drawing.Size(80, 40);
            this.cellBox1.TabIndex = 10;
            this.cellBox1.Title = "保存";
            // 
            // cellBox3
            // 
            this.cellBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cellBox3.BackColor = System.Drawing.Color.DeepSkyBlue;
            this.cellBox3.ColorBack = System.Drawing.Color.SkyBlue;
            this.cellBox3.ColorBorder = System.Drawing.Color.DeepSkyBlue;
            this.cellBox3.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellBox3.Group = null;
            this.cellBox3.Location = new System.Drawing.Point(972, 9);
            this.cellBox3.Margin = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.cellBox3.Name = "cellBox3";
            this.cellBox3.Padding = new System.Windows.Forms.Padding(2);
            this.cellBox3.Size = new System.Drawing.Size(80, 40);
            this.cellBox3.TabIndex = 11;
            this.cellBox3.Title = "运行";
            // 
            // cellText3
            // 
            this.cellText3.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellText3.Key = "快捷按键";
            this.cellText3.Location = new System.Drawing.Point(325, 0);
            this.cellText3.Margin = new System.Windows.Forms.Padding(5);
            this.cellText3.MaxLength = 1;
            this.cellText3.Name = "cellText3";
            this.cellText3.Size = new System.Drawing.Size(191, 60);
            this.cellText3.TabIndex = 7;
            // 
            // cellText2
            // 
            this.cellText2.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellText2.Key = "分组名称";
            this.cellText2.Location = new System.Drawing.Point(510, 0);
            this.cellText2.Margin = new System.Windows.Forms.Padding(5);
            this.cellText2.MaxLength = 32767;
            this.cellText2.Name = "cellText2";
            this.cellText2.ReadOnly = true;
            this.cellText2.Size = new System.Drawing.Size(333, 60);
            this.cellText2.TabIndex = 8;
            // 
            // cellText1
            // 
            this.cellText1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cellText1.Key = "动作名称";
            this.cellText1.Location = new System.Drawing.Point(0, 0);
            this.cellText1.Margin = new System.Windows.Forms.Padding(5);
            this.cellText1.MaxLength = 32767;
            this.cellText1.Name = "cellText1";
            this.cellText1.Size = new System.Drawing.Size(326, 60);
            this.cellText1.TabIndex = 6;
            // 
            // FormAction
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1184, 601);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "FormAction";
            this.Text = "FormAction";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private MousePlus.Controls.CellText cellText3;
        private MousePlus.Controls.CellText cellText2;
        private MousePlus.Controls.CellText cellText1;
        private MousePlus.Controls.CellBox cellBox2;
        private MousePlus.Controls.CellBox cellBox1;
        private System.Windows.Forms.Panel panel2;
        private MousePlus.Controls.CellBox cellBox3;
    }
}
