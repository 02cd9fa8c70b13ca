namespace AdaptorMYOBAccountRight2016
{
    partial class CloudAccessForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSignInURL = new System.Windows.Forms.Label();
            this.txtSignInURL = new System.Windows.Forms.TextBox();
            this.btnOpenSignIn = new System.Windows.Forms.Button();
            this.lblAccessCode = new System.Windows.Forms.Label();
            this.txtAccessCode = new System.Windows.Forms.TextBox();
            this.btnGetRefreshToken = new System.Windows.Forms.Button();
            this.lblRefreshToken = new System.Windows.Forms.Label();
            this.txtRefreshToken = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblSignInURL
            // 
            this.lblSignInURL.AutoSize = true;
            this.lblSignInURL.Location = new System.Drawing.Point(12, 15);
            this.lblSignInURL.Name = "lblSignInURL";
            this.lblSignInURL.Size = new System.Drawing.Size(380, 16);
            this.lblSignInURL.TabIndex = 0;
            this.lblSignInURL.Text = "1. Sign in to MYOB and allow access to company files:";
            // 
            // txtSignInURL
            // 
            this.txtSignInURL.Location = new System.Drawing.Point(15, 36);
            this.txtSignInURL.Name = "txtSignInURL";
            this.txtSignInURL.ReadOnly = true;
            this.txtSignInURL.Size = new System.Drawing.Size(430, 20);
            this.txtSignInURL.TabIndex = 1;
            // 
            // btnOpenSignIn
            // 
            this.btnOpenSignIn.Location = new System.Drawing.Point(455, 34);
            this.btnOpenSignIn.Name = "btnOpenSignIn";
            this.btnOpenSignIn.Size = new System.Drawing.Size(130, 23);
            this.btnOpenSignIn.TabIndex = 2;
            this.btnOpenSignIn.Text = "Open Sign In";
            this.btnOpenSignIn.UseVisualStyleBackColor = true;
            this.btnOpenSignIn.Click += new System.EventHandler(this.btnOpenSignIn_Click);
            // 
            // lblAccessCode
            // 
            this.lblAccessCode.AutoSize = true;
            this.lblAccessCode.Location = new System.Drawing.Point(12, 70);
            this.lblAccessCode.Name = "lblAccessCode";
            this.lblAccessCode.Size = new System.Drawing.Size(380, 16);
            this.lblAccessCode.TabIndex = 3;
            this.lblAccessCode.Text = "2. Paste the access code, or the address the browser was sent to:";
            // 
            // txtAccessCode
            // 
            this.txtAccessCode.Location = new System.Drawing.Point(15, 91);
            this.txtAccessCode.Name = "txtAccessCode";
            this.txtAccessCode.Size = new System.Drawing.Size(430, 20);
            this.txtAccessCode.TabIndex = 4;
            // 
            // btnGetRefreshToken
            // 
            this.btnGetRefreshToken.Location = new System.Drawing.Point(455, 89);
            this.btnGetRefreshToken.Name = "btnGetRefreshToken";
            this.btnGetRefreshToken.Size = new System.Drawing.Size(130, 23);
            this.btnGetRefreshToken.TabIndex = 5;
            this.btnGetRefreshToken.Text = "Get Refresh Token";
            this.btnGetRefreshToken.UseVisualStyleBackColor = true;
            this.btnGetRefreshToken.Click += new System.EventHandler(this.btnGetRefreshToken_Click);
            // 
            // lblRefreshToken
            // 
            this.lblRefreshToken.AutoSize = true;
            this.lblRefreshToken.Location = new System.Drawing.Point(12, 125);
            this.lblRefreshToken.Name = "lblRefreshToken";
            this.lblRefreshToken.Size = new System.Drawing.Size(380, 16);
            this.lblRefreshToken.TabIndex = 6;
            this.lblRefreshToken.Text = "3. Copy the refresh token into the MYOB Cloud Refresh Token setting:";
            // 
            // txtRefreshToken
            // 
            this.txtRefreshToken.Location = new System.Drawing.Point(15, 146);
            this.txtRefreshToken.Name = "txtRefreshToken";
            this.txtRefreshToken.ReadOnly = true;
            this.txtRefreshToken.Size = new System.Drawing.Size(430, 20);
            this.txtRefreshToken.TabIndex = 7;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 175);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(433, 60);
            this.lblStatus.TabIndex = 8;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(455, 212);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 23);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // CloudAccessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 247);
            this.Controls.Add(this.lblSignInURL);
            this.Controls.Add(this.txtSignInURL);
            this.Controls.Add(this.btnOpenSignIn);
            this.Controls.Add(this.lblAccessCode);
            this.Controls.Add(this.txtAccessCode);
            this.Controls.Add(this.btnGetRefreshToken);
            this.Controls.Add(this.lblRefreshToken);
            this.Controls.Add(this.txtRefreshToken);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnClose);
            this.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CloudAccessForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MYOB Cloud Access Utility";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSignInURL;
        private System.Windows.Forms.TextBox txtSignInURL;
        private System.Windows.Forms.Button btnOpenSignIn;
        private System.Windows.Forms.Label lblAccessCode;
        private System.Windows.Forms.TextBox txtAccessCode;
        private System.Windows.Forms.Button btnGetRefreshToken;
        private System.Windows.Forms.Label lblRefreshToken;
        private System.Windows.Forms.TextBox txtRefreshToken;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnClose;
    }
}
