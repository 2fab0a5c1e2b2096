namespace UsbTranslator
{
    partial class UsbToSerialControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.UsbDeviceComboBox = new System.Windows.Forms.ComboBox();
            this.SerialPortComboBox = new System.Windows.Forms.ComboBox();
            this.BaudRateComboBox = new System.Windows.Forms.ComboBox();
            this.ConnectButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // UsbDeviceComboBox
            // 
            this.UsbDeviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UsbDeviceComboBox.Location = new System.Drawing.Point(3, 3);
            this.UsbDeviceComboBox.Name = "UsbDeviceComboBox";
            this.UsbDeviceComboBox.Size = new System.Drawing.Size(140, 21);
            this.UsbDeviceComboBox.TabIndex = 0;
            this.UsbDeviceComboBox.SelectionChangeCommitted += new System.EventHandler(this.UsbDeviceComboBox_SelectionChangeCommitted);
            // 
            // SerialPortComboBox
            // 
            this.SerialPortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SerialPortComboBox.Location = new System.Drawing.Point(149, 3);
            this.SerialPortComboBox.Name = "SerialPortComboBox";
            this.SerialPortComboBox.Size = new System.Drawing.Size(75, 21);
            this.SerialPortComboBox.TabIndex = 1;
            this.SerialPortComboBox.SelectionChangeCommitted += new System.EventHandler(this.SerialPortComboBox_SelectionChangeCommitted);
            // 
            // BaudRateComboBox
            // 
            this.BaudRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BaudRateComboBox.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.BaudRateComboBox.Location = new System.Drawing.Point(230, 3);
            this.BaudRateComboBox.Name = "BaudRateComboBox";
            this.BaudRateComboBox.Size = new System.Drawing.Size(75, 21);
            this.BaudRateComboBox.TabIndex = 2;
            this.BaudRateComboBox.SelectionChangeCommitted += new System.EventHandler(this.BaudRateComboBox_SelectionChangeCommitted);
            // 
            // ConnectButton
            // 
            this.ConnectButton.Location = new System.Drawing.Point(311, 2);
            this.ConnectButton.Name = "ConnectButton";
            this.ConnectButton.Size = new System.Drawing.Size(75, 23);
            this.ConnectButton.TabIndex = 3;
            this.ConnectButton.Text = "Connect";
            this.ConnectButton.UseVisualStyleBackColor = true;
            this.ConnectButton.Click += new System.EventHandler(this.ConnectButton_Click);
            // 
            // UsbToSerialControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UsbDeviceComboBox);
            this.Controls.Add(this.SerialPortComboBox);
            this.Controls.Add(this.BaudRateComboBox);
            this.Controls.Add(this.ConnectButton);
            this.Margin = new System.Windows.Forms.Padding(3);
            this.Name = "UsbToSerialControl";
            this.Size = new System.Drawing.Size(389, 27);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox UsbDeviceComboBox;
        private System.Windows.Forms.ComboBox SerialPortComboBox;
        private System.Windows.Forms.ComboBox BaudRateComboBox;
        private System.Windows.Forms.Button ConnectButton;
    }
}
