namespace SensorViewerGUI
{
    partial class DataVisualizationControl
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
            this._ZedGraph = new ZedGraph.ZedGraphControl();
            this._LblFilter = new System.Windows.Forms.Label();
            this._CBoxFilter = new System.Windows.Forms.ComboBox();
            this._LblFilterDepth = new System.Windows.Forms.Label();
            this._NumFilterDepth = new System.Windows.Forms.NumericUpDown();
            this._LblFilteredValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._NumFilterDepth)).BeginInit();
            this.SuspendLayout();
            // 
            // _ZedGraph
            // 
            this._ZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ZedGraph.Location = new System.Drawing.Point(3, 32);
            this._ZedGraph.Name = "_ZedGraph";
            this._ZedGraph.Size = new System.Drawing.Size(794, 365);
            this._ZedGraph.TabIndex = 5;
            this._ZedGraph.GraphPane.Title.Text = "Measurement";
            // 
            // _LblFilter
            // 
            this._LblFilter.AutoSize = true;
            this._LblFilter.Location = new System.Drawing.Point(3, 8);
            this._LblFilter.Name = "_LblFilter";
            this._LblFilter.Size = new System.Drawing.Size(32, 13);
            this._LblFilter.TabIndex = 0;
            this._LblFilter.Text = "Filter:";
            // 
            // _CBoxFilter
            // 
            this._CBoxFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBoxFilter.Location = new System.Drawing.Point(41, 5);
            this._CBoxFilter.Name = "_CBoxFilter";
            this._CBoxFilter.Size = new System.Drawing.Size(121, 21);
            this._CBoxFilter.TabIndex = 1;
            this._CBoxFilter.SelectedIndexChanged += new System.EventHandler(this._CBoxFilter_SelectedIndexChanged);
            // 
            // _LblFilterDepth
            // 
            this._LblFilterDepth.AutoSize = true;
            this._LblFilterDepth.Location = new System.Drawing.Point(172, 8);
            this._LblFilterDepth.Name = "_LblFilterDepth";
            this._LblFilterDepth.Size = new System.Drawing.Size(39, 13);
            this._LblFilterDepth.TabIndex = 2;
            this._LblFilterDepth.Text = "Depth:";
            // 
            // _NumFilterDepth
            // 
            this._NumFilterDepth.Location = new System.Drawing.Point(217, 5);
            this._NumFilterDepth.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
            this._NumFilterDepth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._NumFilterDepth.Name = "_NumFilterDepth";
            this._NumFilterDepth.Size = new System.Drawing.Size(60, 20);
            this._NumFilterDepth.TabIndex = 3;
            this._NumFilterDepth.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this._NumFilterDepth.ValueChanged += new System.EventHandler(this._CBoxFilter_SelectedIndexChanged);
            // 
            // _LblFilteredValue
            // 
            this._LblFilteredValue.AutoSize = true;
            this._LblFilteredValue.Location = new System.Drawing.Point(287, 8);
            this._LblFilteredValue.Name = "_LblFilteredValue";
            this._LblFilteredValue.Size = new System.Drawing.Size(10, 13);
            this._LblFilteredValue.TabIndex = 4;
            this._LblFilteredValue.Text = "-";
            // 
            // DataVisualizationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._ZedGraph);
            this.Controls.Add(this._LblFilter);
            this.Controls.Add(this._CBoxFilter);
            this.Controls.Add(this._LblFilterDepth);
            this.Controls.Add(this._NumFilterDepth);
            this.Controls.Add(this._LblFilteredValue);
            this.Name = "DataVisualizationControl";
            this.Size = new System.Drawing.Size(800, 400);
            this.Resize += new System.EventHandler(this.DataVisualizationControl_Resize);
            this.Move += new System.EventHandler(this.DataVisualizationControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this._NumFilterDepth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ZedGraph.ZedGraphControl _ZedGraph;
        private System.Windows.Forms.Label _LblFilter;
        private System.Windows.Forms.ComboBox _CBoxFilter;
        private System.Windows.Forms.Label _LblFilterDepth;
        private System.Windows.Forms.NumericUpDown _NumFilterDepth;
        private System.Windows.Forms.Label _LblFilteredValue;
    }
}
