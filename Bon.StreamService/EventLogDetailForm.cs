/*
 * Shows one Windows event log entry in a dialog. The constructor builds the designer layout and
 * titles the window with the entry's generation time. It picks a system icon from the entry type,
 * then hands the entry to a property grid that lists its public properties.
 */
using System.Windows.Forms;
using System.ServiceProcess;

namespace Bon {
    public class EventLogDetailForm : Form {

      /// <summary>
      /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      protected override void Dispose( bool disposing ) {
        if( disposing && components != null ) {
          components.Dispose();
        }
        base.Dispose( disposing );
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// デザイナ サポートに必要なメソッドです。
      /// このメソッドの内容をコード エディタで変更しないでください。
      /// </summary>
      private void InitializeComponent()
      {
        this.propertyGrid = new System.Windows.Forms.PropertyGrid();
        this.SuspendLayout();
        // 
        // propertyGrid
        // 
        this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.propertyGrid.Location = new System.Drawing.Point(0, 0);
        this.propertyGrid.Name = "propertyGrid";
        this.propertyGrid.Size = new System.Drawing.Size(292, 273);
        this.propertyGrid.TabIndex = 0;
        this.propertyGrid.ToolbarVisible = false;
        // 
        // EventLogDetailForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(292, 273);
        this.Controls.Add(this.propertyGrid);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "EventLogDetailForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "EventLogDetailForm";
        this.ResumeLayout(false);

      }
      #endregion

      private PropertyGrid propertyGrid;

      public EventLogDetailForm(System.Diagnostics.EventLogEntry entry) {
        this.InitializeComponent();
        // The title uses a year-first, 24-hour pattern instead of the culture's default date
        // order.
        this.Text = entry.TimeGenerated.ToString("yyyy/MM/dd HH:mm:ss");
        // Audit types borrow the nearest severity icon: SuccessAudit shows Information and
        // FailureAudit shows Error. Any other value falls back to Question.
        switch(entry.EntryType) {
          case System.Diagnostics.EventLogEntryType.Error:
            this.Icon = System.Drawing.SystemIcons.Error;
            break;
          case System.Diagnostics.EventLogEntryType.Warning:
            this.Icon = System.Drawing.SystemIcons.Warning;
            break;
          case System.Diagnostics.EventLogEntryType.Information:
            this.Icon = System.Drawing.SystemIcons.Information;
            break;
          case System.Diagnostics.EventLogEntryType.SuccessAudit:
            this.Icon = System.Drawing.SystemIcons.Information;
            break;
          case System.Diagnostics.EventLogEntryType.FailureAudit:
            this.Icon = System.Drawing.SystemIcons.Error;
            break;
          default:
            this.Icon = System.Drawing.SystemIcons.Question;
            break;
        }
        // The grid is bound last, after the layout, title and icon are in place.
        this.propertyGrid.SelectedObject = entry;
      }
    }
}
