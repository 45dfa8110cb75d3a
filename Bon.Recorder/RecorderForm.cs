/*
 * Shows the programs registered with one stream service's recorder and lets the user add, manually
 * start, manually stop or remove them. The constructor decides from Recorder.Enabled whether the
 * list can be used, then fills it. Every action handler calls into selectedTag_.Recorder and then
 * rebuilds the list with UpdateList, so the view always reflects the recorder after the change. A
 * right-click stores the clicked program in contextMenuStrip.Tag, and the menu handlers read it
 * back from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bon.Remoting;


namespace Bon
{
	internal class RecorderForm : Form
	{
		#region プライベートフィールド

		private IContainer components;

		private ListView listView;
		private ColumnHeader startTimeColumnHeader;
		private ColumnHeader endTimeColumnHeader;
		private ColumnHeader statusColumnHeader;
		private ColumnHeader tuningSpaceColumnHeader;
		private ColumnHeader fileNameColumnHeader;
		private ColumnHeader storageIDColumnHeader;
		private ColumnHeader registeredIDColumnHeader;
		private ImageList imageList;
		private ColumnHeader streamUrlColumnHeader;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem removeProgramToolStripMenuItem;
		private ToolStripMenuItem manualStartToolStripMenuItem;
		private ToolStripMenuItem manualStopToolStripMenuItem;
		private ToolStrip toolStrip;
		private ToolStripButton addProgramToolStripButton;
		private ToolStripButton refreshToolStripButton;
		private ColumnHeader registeredTimeColumnHeader;
		private ColumnHeader programIDColumnHeader;

		/// <summary>
		/// Owner of the Recorder whose programs are listed and acted on; tags_ is only passed on to
		/// the registration dialog.
		/// </summary>
		private readonly StreamServiceTag selectedTag_;
		private readonly IEnumerable<StreamServiceTag> tags_;
		
		#endregion


		#region Form メンバ

		/// <summary>
		/// components owns imageList and contextMenuStrip, since both are constructed with it, so
		/// disposing it releases them too.
		/// </summary>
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecorderForm));
			this.listView = new System.Windows.Forms.ListView();
			this.statusColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.startTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.endTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.tuningSpaceColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.programIDColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.fileNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.storageIDColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.streamUrlColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.registeredIDColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.registeredTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.manualStartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.manualStopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.removeProgramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.addProgramToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.refreshToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.contextMenuStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.statusColumnHeader,
            this.startTimeColumnHeader,
            this.endTimeColumnHeader,
            this.tuningSpaceColumnHeader,
            this.programIDColumnHeader,
            this.fileNameColumnHeader,
            this.storageIDColumnHeader,
            this.streamUrlColumnHeader,
            this.registeredIDColumnHeader,
            this.registeredTimeColumnHeader});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 25);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(638, 266);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
			// 
			// statusColumnHeader
			// 
			this.statusColumnHeader.Text = "Status";
			this.statusColumnHeader.Width = 95;
			// 
			// startTimeColumnHeader
			// 
			this.startTimeColumnHeader.Text = "Start time";
			this.startTimeColumnHeader.Width = 131;
			// 
			// endTimeColumnHeader
			// 
			this.endTimeColumnHeader.Text = "EndTime";
			this.endTimeColumnHeader.Width = 131;
			// 
			// tuningSpaceColumnHeader
			// 
			this.tuningSpaceColumnHeader.Text = "Tuning space";
			this.tuningSpaceColumnHeader.Width = 85;
			// 
			// programIDColumnHeader
			// 
			this.programIDColumnHeader.Text = "Program ID";
			this.programIDColumnHeader.Width = 80;
			// 
			// fileNameColumnHeader
			// 
			this.fileNameColumnHeader.Text = "File name";
			this.fileNameColumnHeader.Width = 97;
			// 
			// storageIDColumnHeader
			// 
			this.storageIDColumnHeader.Text = "Storage ID";
			this.storageIDColumnHeader.Width = 77;
			// 
			// streamUrlColumnHeader
			// 
			this.streamUrlColumnHeader.Text = "Stream URL";
			this.streamUrlColumnHeader.Width = 186;
			// 
			// registeredIDColumnHeader
			// 
			this.registeredIDColumnHeader.Text = "Registered ID";
			this.registeredIDColumnHeader.Width = 155;
			// 
			// registeredTimeColumnHeader
			// 
			this.registeredTimeColumnHeader.Text = "Registered time";
			this.registeredTimeColumnHeader.Width = 131;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "WaitingRecord.png");
			this.imageList.Images.SetKeyName(1, "RunRecord.png");
			this.imageList.Images.SetKeyName(2, "StopRecord.png");
			this.imageList.Images.SetKeyName(3, "CompleteRecord.png");
			this.imageList.Images.SetKeyName(4, "AbortRecord.png");
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manualStartToolStripMenuItem,
            this.manualStopToolStripMenuItem,
            this.toolStripSeparator1,
            this.removeProgramToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip1";
			this.contextMenuStrip.Size = new System.Drawing.Size(135, 76);
			// 
			// manualStartToolStripMenuItem
			// 
			this.manualStartToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("manualStartToolStripMenuItem.Image")));
			this.manualStartToolStripMenuItem.Name = "manualStartToolStripMenuItem";
			this.manualStartToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
			this.manualStartToolStripMenuItem.Text = "Manual &start";
			this.manualStartToolStripMenuItem.Click += new System.EventHandler(this.manualStartToolStripMenuItem_Click);
			// 
			// manualStopToolStripMenuItem
			// 
			this.manualStopToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("manualStopToolStripMenuItem.Image")));
			this.manualStopToolStripMenuItem.Name = "manualStopToolStripMenuItem";
			this.manualStopToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
			this.manualStopToolStripMenuItem.Text = "Manual s&top";
			this.manualStopToolStripMenuItem.Click += new System.EventHandler(this.manualStopToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(131, 6);
			// 
			// removeProgramToolStripMenuItem
			// 
			this.removeProgramToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("removeProgramToolStripMenuItem.Image")));
			this.removeProgramToolStripMenuItem.Name = "removeProgramToolStripMenuItem";
			this.removeProgramToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
			this.removeProgramToolStripMenuItem.Text = "&Remove...";
			this.removeProgramToolStripMenuItem.Click += new System.EventHandler(this.removeProgramToolStripMenuItem_Click);
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addProgramToolStripButton,
            this.refreshToolStripButton});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(638, 25);
			this.toolStrip.TabIndex = 1;
			this.toolStrip.Text = "toolStrip1";
			// 
			// addProgramToolStripButton
			// 
			this.addProgramToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("addProgramToolStripButton.Image")));
			this.addProgramToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.addProgramToolStripButton.Name = "addProgramToolStripButton";
			this.addProgramToolStripButton.Size = new System.Drawing.Size(96, 22);
			this.addProgramToolStripButton.Text = "&Add program...";
			this.addProgramToolStripButton.ToolTipText = "Register program information.";
			this.addProgramToolStripButton.Click += new System.EventHandler(this.addProgramToolStripButton_Click);
			// 
			// refreshToolStripButton
			// 
			this.refreshToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshToolStripButton.Image")));
			this.refreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.refreshToolStripButton.Name = "refreshToolStripButton";
			this.refreshToolStripButton.Size = new System.Drawing.Size(65, 22);
			this.refreshToolStripButton.Text = "&Refresh";
			this.refreshToolStripButton.ToolTipText = "Refresh recorder view.";
			this.refreshToolStripButton.Click += new System.EventHandler(this.refreshToolStripButton_Click);
			// 
			// RecorderForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(638, 291);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.toolStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(359, 209);
			this.Name = "RecorderForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Recorder";
			this.contextMenuStrip.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public RecorderForm(StreamServiceTag selectedTag, IEnumerable<StreamServiceTag> tags)
		{
			InitializeComponent();
			selectedTag_ = selectedTag;
			tags_ = tags;

			// With a disabled recorder the list is greyed out and the title reads "Recorder
			// (Disabled) - url" instead of "Recorder - url".
			listView.Enabled = selectedTag_.Recorder.Enabled;
			Text = string.Format("Recorder {0}- {1}", listView.Enabled ? string.Empty : "(Disabled) ",
								 selectedTag_.StreamServiceBaseUrl);

			UpdateList();
		}
		#endregion

		#region ローカルメソッド
		/// <summary>
		/// Builds all rows off-screen first, then swaps them in between BeginUpdate and EndUpdate
		/// so the control repaints once.
		/// </summary>
		private void UpdateList()
		{
			List<ListViewItem> items = new List<ListViewItem>();
			foreach (IRegisteredProgram regProgram in selectedTag_.Recorder)
			{
				// Any exception from the status query or from formatting a field silently drops
				// that one program; the remaining programs are still listed.
				try
				{
					RecordingStates state = selectedTag_.Recorder.GetRecordingStatus(regProgram.RegisteredID);
					ListViewItem item = new ListViewItem();
					// ImageIndex follows the key order set on imageList: 0 waiting, 1 running, 2
					// stopped, 3 complete, 4 aborted. Both recording states share icon 1, and a
					// state not matched here leaves the text empty.
					switch (state)
					{
						case RecordingStates.Waiting:
							item.Text = "Waiting";
							item.ImageIndex = 0;
							break;
						case RecordingStates.RecordingForManualStart:
							item.Text = "ManualStart";
							item.ImageIndex = 1;
							break;
						case RecordingStates.RecordingForRegisterdProgram:
							item.Text = "Start";
							item.ImageIndex = 1;
							break;
						case RecordingStates.RecordingStoppedForManual:
							item.Text = "Stopped";
							item.ImageIndex = 2;
							break;
						case RecordingStates.RecordingFnished:
							item.Text = "Finished";
							item.ImageIndex = 3;
							break;
						case RecordingStates.RecordingAborted:
							item.Text = "Aborted";
							item.ImageIndex = 4;
							break;
					}
					// Sub-items must be added in the same order as the columns after Status.
					item.SubItems.Add(regProgram.StartTime.ToString("yyyy/MM/dd HH:mm:ss"));
					item.SubItems.Add(regProgram.EndTime.ToString("yyyy/MM/dd HH:mm:ss"));
					// Tuning space, channel and service ID share one column, e.g. "space:12:345".
					item.SubItems.Add(string.Format("{0}:{1}:{2}", regProgram.TuningSpace,
						regProgram.Channel, regProgram.ServiceID));
					item.SubItems.Add(regProgram.ProgramID.ToString());
					item.SubItems.Add(regProgram.FileName);
					item.SubItems.Add(regProgram.StorageID);
					item.SubItems.Add(regProgram.TunerStreamUrl.ToString());
					item.SubItems.Add(regProgram.RegisteredID.ToString());
					item.SubItems.Add(regProgram.RegisteredTime.ToString("yyyy/MM/dd HH:mm:ss"));
					// The program is kept on the row so the sort, the context menu and
					// double-click can recover it.
					item.Tag = regProgram;
					items.Add(item);
				}
				catch
				{
				}
			}
			// Newest start time first: a program starting at 21:00 is listed above one starting at
			// 19:00.
			items.Sort((x, y) => comparer_.Compare(((IRegisteredProgram)x.Tag).StartTime,
				((IRegisteredProgram)y.Tag).StartTime));

			listView.BeginUpdate();
			try
			{
				listView.Items.Clear();
				foreach (ListViewItem item in items)
				{
					listView.Items.Add(item);
				}
			}
			finally
			{
				listView.EndUpdate();
			}
		}
		#endregion

		#region イベントハンドラ
		private void addProgramToolStripButton_Click(object sender, EventArgs e)
		{
			// The list is refreshed only when the dialog returns OK and RegisterProgram has
			// returned.
			using (RegisterProgramForm form = new RegisterProgramForm(selectedTag_, tags_))
			{
				if (form.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				selectedTag_.Recorder.RegisterProgram(form.StreamUrl, form.TuningSpace, form.Channel, form.ServiceID,
					form.ProgramID, form.StartTime, form.EndTime, form.StorageID, form.FileName);
				UpdateList();
			}
		}

		private void refreshToolStripButton_Click(object sender, EventArgs e)
		{
			UpdateList();
		}

		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			ListViewItem item = listView.GetItemAt(e.Location.X, e.Location.Y);
			if (item == null)
			{
				return;
			}
			// Selecting the row under the cursor keeps the highlighted row and the menu's target
			// the same, as only one row can be selected.
			item.Selected = true;
			IRegisteredProgram program = (IRegisteredProgram)item.Tag;
			try
			{
				// Start is offered only when nothing is recording, and Stop only while recording.
				// If the status query throws, both are disabled; Remove stays available.
				RecordingStates state = selectedTag_.Recorder.GetRecordingStatus(program.RegisteredID);
				switch (state)
				{
					case RecordingStates.Waiting:
						manualStartToolStripMenuItem.Enabled = true;
						manualStopToolStripMenuItem.Enabled = false;
						break;
					case RecordingStates.RecordingForManualStart:
						manualStartToolStripMenuItem.Enabled = false;
						manualStopToolStripMenuItem.Enabled = true;
						break;
					case RecordingStates.RecordingForRegisterdProgram:
						manualStartToolStripMenuItem.Enabled = false;
						manualStopToolStripMenuItem.Enabled = true;
						break;
					case RecordingStates.RecordingStoppedForManual:
						manualStartToolStripMenuItem.Enabled = true;
						manualStopToolStripMenuItem.Enabled = false;
						break;
					case RecordingStates.RecordingFnished:
						manualStartToolStripMenuItem.Enabled = true;
						manualStopToolStripMenuItem.Enabled = false;
						break;
					case RecordingStates.RecordingAborted:
						manualStartToolStripMenuItem.Enabled = true;
						manualStopToolStripMenuItem.Enabled = false;
						break;
				}
			}
			catch
			{
				manualStartToolStripMenuItem.Enabled = false;
				manualStopToolStripMenuItem.Enabled = false;
			}
			// The menu click handlers read the target program from here rather than from the
			// current selection.
			contextMenuStrip.Tag = program;
			contextMenuStrip.Show(listView, e.Location);
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem item = listView.SelectedItems[0];
			IRegisteredProgram program = (IRegisteredProgram)item.Tag;
			// Double-click only opens a detail view for programs that carry an abort exception;
			// other rows do nothing.
			if (program.AbortedException == null)
			{
				return;
			}
			using (ExceptionForm form = new ExceptionForm(program.AbortedException))
			{
				form.ShowDialog(this);
			}
		}


		private void manualStartToolStripMenuItem_Click(object sender, EventArgs e)
		{
			IRegisteredProgram program = (IRegisteredProgram)contextMenuStrip.Tag;
			selectedTag_.Recorder.StartRecord(program.RegisteredID);
			// The list is rebuilt so the new status and icon show at once.
			UpdateList();
		}

		private void manualStopToolStripMenuItem_Click(object sender, EventArgs e)
		{
			IRegisteredProgram program = (IRegisteredProgram)contextMenuStrip.Tag;
			selectedTag_.Recorder.StopRecord(program.RegisteredID);
			UpdateList();
		}

		private void removeProgramToolStripMenuItem_Click(object sender, EventArgs e)
		{
			IRegisteredProgram program = (IRegisteredProgram)contextMenuStrip.Tag;
			// Button2 (Cancel) is the default, so pressing Enter does not remove the program.
			if (MessageBox.Show(this, "Remove this program, OK?", "Remove program from recorder...", MessageBoxButtons.OKCancel,
								MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.OK)
			{
				selectedTag_.Recorder.Remove(program.RegisteredID);
				UpdateList();
			}
		}
		#endregion

		private sealed class DateTimeReverseComparer : IComparer<DateTime>
		{
			public int Compare(DateTime x, DateTime y)
			{
				// Arguments are swapped to invert the normal DateTime ordering.
				return y.CompareTo(x);
			}
		}

		/// <summary>
		/// Stateless, so one shared instance serves every sort.
		/// </summary>
		private static readonly DateTimeReverseComparer comparer_ = new DateTimeReverseComparer();

	}
}
