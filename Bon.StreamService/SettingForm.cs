/*
 * Shows a registry-backed settings object in a property grid. A second tab lists this service's
 * Application log entries, read once when the form opens. The form owns the accessor and disposes
 * it with itself. Double-clicking an entry opens its detail dialog. The close button and Escape
 * both close the form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace Bon
{
	/// <summary>
	/// The settings dialog: the service settings of StreamServiceRegistryAccessor in a property grid
	/// (each change is written to the registry at once, and the grid's Reset restores a default),
	/// and the service's event log entries, where opening one shows EventLogDetailForm.
	/// </summary>
	internal class SettingForm : Form
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null)
					components.Dispose();
				// accessor_ is created in the constructor and belongs to this form alone.
				accessor_.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.settingsTabPage = new System.Windows.Forms.TabPage();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.eventLogTabPage = new System.Windows.Forms.TabPage();
			this.eventLogListView = new System.Windows.Forms.ListView();
			this.typeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.timeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.messageColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.closeButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.settingsTabPage.SuspendLayout();
			this.eventLogTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.settingsTabPage);
			this.tabControl.Controls.Add(this.eventLogTabPage);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.TabIndex = 0;
			// 
			// settingsTabPage
			// 
			this.settingsTabPage.Controls.Add(this.propertyGrid);
			this.settingsTabPage.Name = "settingsTabPage";
			this.settingsTabPage.Text = "Settings";
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.TabIndex = 0;
			// 
			// eventLogTabPage
			// 
			this.eventLogTabPage.Controls.Add(this.eventLogListView);
			this.eventLogTabPage.Name = "eventLogTabPage";
			this.eventLogTabPage.Text = "Event log";
			// 
			// eventLogListView
			// 
			this.eventLogListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.typeColumnHeader,
			this.timeColumnHeader,
			this.messageColumnHeader});
			this.eventLogListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.eventLogListView.FullRowSelect = true;
			this.eventLogListView.HideSelection = false;
			this.eventLogListView.MultiSelect = false;
			this.eventLogListView.Name = "eventLogListView";
			this.eventLogListView.TabIndex = 0;
			this.eventLogListView.View = System.Windows.Forms.View.Details;
			this.eventLogListView.DoubleClick += new System.EventHandler(this.eventLogListView_DoubleClick);
			// 
			// typeColumnHeader
			// 
			this.typeColumnHeader.Text = "Type";
			this.typeColumnHeader.Width = 80;
			// 
			// timeColumnHeader
			// 
			this.timeColumnHeader.Text = "Time";
			this.timeColumnHeader.Width = 131;
			// 
			// messageColumnHeader
			// 
			this.messageColumnHeader.Text = "Message";
			this.messageColumnHeader.Width = 400;
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(624, 28);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// SettingForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(624, 441);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.closeButton);
			this.Name = "SettingForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BonSDK MPEG-TS Streaming service";
			this.tabControl.ResumeLayout(false);
			this.settingsTabPage.ResumeLayout(false);
			this.eventLogTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private TabControl tabControl;
		private TabPage settingsTabPage;
		private PropertyGrid propertyGrid;
		private TabPage eventLogTabPage;
		private ListView eventLogListView;
		private ColumnHeader typeColumnHeader;
		private ColumnHeader timeColumnHeader;
		private ColumnHeader messageColumnHeader;
		private Button closeButton;

		private readonly StreamServiceRegistryAccessor accessor_;

		public SettingForm()
		{
			this.InitializeComponent();
			// Invariant culture, as the service and its installer read and write the settings.
			accessor_ = new StreamServiceRegistryAccessor(true, CultureInfo.InvariantCulture);
			this.propertyGrid.SelectedObject = accessor_;
			UpdateEventLog();
		}

		/// <summary>
		/// Lists the entries of the service's event log source, newest first.
		/// </summary>
		private void UpdateEventLog()
		{
			List<ListViewItem> items = new List<ListViewItem>();
			// Under Mono's local event log the Application log exists only after a first entry.
			if (!EventLog.Exists("Application"))
				return;
			using (EventLog log = new EventLog("Application")) {
				foreach (EventLogEntry entry in log.Entries) {
					// The Application log holds every source's entries, so only this service's are
					// kept.
					if (entry.Source != StreamService.ServiceName)
						continue;
					ListViewItem item = new ListViewItem(entry.EntryType.ToString());
					item.SubItems.Add(entry.TimeGenerated.ToString("yyyy/MM/dd HH:mm:ss"));
					// Only the first line is shown. The full entry rides in Tag for the detail
					// dialog.
					item.SubItems.Add(entry.Message.Split('\r', '\n')[0]);
					item.Tag = entry;
					items.Add(item);
				}
			}
			// Entries are enumerated oldest first, so reversing them puts the newest at the top.
			items.Reverse();
			// This avoids a redraw per item, and the finally block resumes drawing even if filling
			// throws.
			this.eventLogListView.BeginUpdate();
			try {
				this.eventLogListView.Items.Clear();
				this.eventLogListView.Items.AddRange(items.ToArray());
			}
			finally {
				this.eventLogListView.EndUpdate();
			}
		}

		private void eventLogListView_DoubleClick(object sender, EventArgs e)
		{
			// A double-click with nothing selected, such as on empty space, does nothing.
			if (this.eventLogListView.SelectedItems.Count == 0)
				return;
			using (EventLogDetailForm form = new EventLogDetailForm((EventLogEntry)this.eventLogListView.SelectedItems[0].Tag)) {
				form.ShowDialog(this);
			}
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
