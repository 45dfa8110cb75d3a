/*
 * Builds its rows in code and fills a chain of drop-down lists, where each selection refills the
 * next: stream URL, then tuning space, channel, service and program. Each list item carries a
 * Value, which the public properties read, and a Tag, the remote object the next list is filled
 * from. Program entries come from the tuner's current stream. The properties return fallback
 * values when a list has no selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bon.Remoting;

namespace Bon
{
	/// <summary>
	/// The dialog behind "Add program...": a tuner stream of any of the stream services, a tuning
	/// space, channel and service of that tuner, an optional present event, the recording time, a
	/// storage of the selected recorder and a file name. It returns what it is given; the recorder
	/// checks it.
	/// </summary>
	internal class RegisterProgramForm : Form
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.streamUrlComboBox = new System.Windows.Forms.ComboBox();
			this.tuningSpaceComboBox = new System.Windows.Forms.ComboBox();
			this.channelComboBox = new System.Windows.Forms.ComboBox();
			this.serviceComboBox = new System.Windows.Forms.ComboBox();
			this.programComboBox = new System.Windows.Forms.ComboBox();
			this.startTimePicker = new System.Windows.Forms.DateTimePicker();
			this.endTimePicker = new System.Windows.Forms.DateTimePicker();
			this.storageComboBox = new System.Windows.Forms.ComboBox();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(4);
			AddRow("Stream URL", this.streamUrlComboBox);
			AddRow("Tuning space", this.tuningSpaceComboBox);
			AddRow("Channel", this.channelComboBox);
			AddRow("Service", this.serviceComboBox);
			AddRow("Program", this.programComboBox);
			AddRow("Start time", this.startTimePicker);
			AddRow("End time", this.endTimePicker);
			AddRow("Storage", this.storageComboBox);
			AddRow("File name", this.fileNameTextBox);
			this.table.Controls.Add(this.okButton, 0, 9);
			this.table.Controls.Add(this.cancelButton, 1, 9);
			// 
			// combo boxes and pickers
			// 
			this.streamUrlComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.streamUrlComboBox.SelectedIndexChanged += new System.EventHandler(this.streamUrlComboBox_SelectedIndexChanged);
			this.tuningSpaceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tuningSpaceComboBox.SelectedIndexChanged += new System.EventHandler(this.tuningSpaceComboBox_SelectedIndexChanged);
			this.channelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.channelComboBox.SelectedIndexChanged += new System.EventHandler(this.channelComboBox_SelectedIndexChanged);
			this.serviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.serviceComboBox.SelectedIndexChanged += new System.EventHandler(this.serviceComboBox_SelectedIndexChanged);
			this.programComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startTimePicker.CustomFormat = "yyyy/MM/dd HH:mm:ss";
			this.startTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.endTimePicker.CustomFormat = "yyyy/MM/dd HH:mm:ss";
			this.endTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.storageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = "Cancel";
			// 
			// RegisterProgramForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(480, 300);
			this.Controls.Add(this.table);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegisterProgramForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add program";
			this.table.ResumeLayout(false);
			this.table.PerformLayout();
			this.ResumeLayout(false);
		}

		private void AddRow(string text, Control control)
		{
			// Each row adds a label and a control, so half the child count is the next free row.
			// After three rows there are 6 controls, and the fourth row goes in row 3. The nine
			// rows fill rows 0 to 8, which leaves row 9 for the buttons.
			int row = this.table.Controls.Count / 2;
			Label label = new Label();
			label.Text = text;
			label.Anchor = AnchorStyles.Left;
			label.AutoSize = true;
			control.Dock = DockStyle.Fill;
			this.table.Controls.Add(label, 0, row);
			this.table.Controls.Add(control, 1, row);
		}

		#endregion

		private TableLayoutPanel table;
		private ComboBox streamUrlComboBox;
		private ComboBox tuningSpaceComboBox;
		private ComboBox channelComboBox;
		private ComboBox serviceComboBox;
		private ComboBox programComboBox;
		private DateTimePicker startTimePicker;
		private DateTimePicker endTimePicker;
		private ComboBox storageComboBox;
		private TextBox fileNameTextBox;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// An item of a combo box: the text shown and the value behind it.
		/// </summary>
		private sealed class Item
		{
			public readonly string Text;
			public readonly object Value;
			/// <summary>
			/// This holds the tuner, tuning space or channel that the next list is filled from. It
			/// is null for service and program items.
			/// </summary>
			public readonly object Tag;

			public Item(string text, object value, object tag = null)
			{
				Text = text;
				Value = value;
				Tag = tag;
			}

			public override string ToString()
			{
				return Text;
			}
		}

		public RegisterProgramForm(StreamServiceTag selectedTag, IEnumerable<StreamServiceTag> tags)
		{
			this.InitializeComponent();
			// URLs of all tuners of all services share one list, so the chosen URL fixes both the
			// service and the tuner. Storages come only from the selected tag's recorder.
			foreach (StreamServiceTag tag in tags) {
				foreach (IRemoteTuner tuner in tag.Tuners) {
					foreach (IUrl url in tuner.GetTunerStatus().StreamUrls)
						this.streamUrlComboBox.Items.Add(new Item(url.ToString(), url, tuner));
				}
			}
			foreach (string storageID in selectedTag.Recorder.StorageIDs)
				this.storageComboBox.Items.Add(storageID);
			this.startTimePicker.Value = DateTime.Now.AddMinutes(1);
			this.endTimePicker.Value = DateTime.Now.AddMinutes(31);
			// Setting SelectedIndex raises SelectedIndexChanged, which cascades down through every
			// dependent list. With no stream URL, nothing is selected and the other lists stay
			// empty.
			Select(this.streamUrlComboBox);
			Select(this.storageComboBox);
		}

		private static void Select(ComboBox comboBox)
		{
			if (comboBox.Items.Count > 0)
				comboBox.SelectedIndex = 0;
		}

		private static object Value(ComboBox comboBox, object none)
		{
			Item item = comboBox.SelectedItem as Item;
			// The callers pass null for the URL, -1 for tuning space, channel and program, and 0
			// for service, meaning all services.
			return item == null ? none : item.Value;
		}

		private void streamUrlComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.tuningSpaceComboBox.Items.Clear();
			IRemoteTuner tuner = (IRemoteTuner)((Item)this.streamUrlComboBox.SelectedItem).Tag;
			IRemoteTuningSpaceInformation[] spaces = tuner.GetTuningSpaces();
			for (int i = 0; i < spaces.Length; i++)
				this.tuningSpaceComboBox.Items.Add(new Item(spaces[i].Name, i, spaces[i]));
			Select(this.tuningSpaceComboBox);
		}

		private void tuningSpaceComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.channelComboBox.Items.Clear();
			IRemoteChannelInformation[] channels = ((IRemoteTuningSpaceInformation)((Item)this.tuningSpaceComboBox.SelectedItem).Tag).Channels;
			for (int i = 0; i < channels.Length; i++)
				this.channelComboBox.Items.Add(new Item(channels[i].Name, i, channels[i]));
			Select(this.channelComboBox);
		}

		private void channelComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.serviceComboBox.Items.Clear();
			// Service ID 0 stands for all services. It matches the ServiceID fallback and lets
			// every program through the filter.
			this.serviceComboBox.Items.Add(new Item("(All services)", 0));
			foreach (IRemoteServiceInformation service in ((IRemoteChannelInformation)((Item)this.channelComboBox.SelectedItem).Tag).Services)
				this.serviceComboBox.Items.Add(new Item(string.Format("{0} ({1})", service.Name, service.ServiceID), service.ServiceID));
			Select(this.serviceComboBox);
		}

		/// <summary>
		/// Offers the present events of the tuner's current stream for the chosen service, when the
		/// tuner is on the chosen tuning space and channel.
		/// </summary>
		private void serviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.programComboBox.Items.Clear();
			// -1 means no event. ProgramID returns it while "(None)" stays selected.
			this.programComboBox.Items.Add(new Item("(None)", -1));
			IRemoteTuner tuner = (IRemoteTuner)((Item)this.streamUrlComboBox.SelectedItem).Tag;
			IRemoteTunerStatus status = tuner.GetTunerStatus();
			int serviceID = ServiceID;
			// When the tuner is on another tuning space or channel, its programs belong to that
			// other channel, so only "(None)" is offered.
			if (status.TuningSpace == TuningSpace && status.Channel == Channel) {
				foreach (IRemoteProgramInformation program in tuner.GetPrograms()) {
					// Only events whose status has EventIDStored are listed. With service 0,
					// events of every service qualify.
					if ((serviceID == 0 || program.ServiceID == serviceID) && (program.EpgDataStatus & EpgDataStates.EventIDStored) != 0)
						this.programComboBox.Items.Add(new Item(string.Format("{0} {1:HH:mm} {2}", program.ServiceName, program.StartTime, program.EventTitle), program.ProgramID));
				}
			}
			Select(this.programComboBox);
		}

		public IUrl StreamUrl
		{
			get { return (IUrl)Value(this.streamUrlComboBox, null); }
		}

		public int TuningSpace
		{
			get { return (int)Value(this.tuningSpaceComboBox, -1); }
		}

		public int Channel
		{
			get { return (int)Value(this.channelComboBox, -1); }
		}

		public int ServiceID
		{
			get { return (int)Value(this.serviceComboBox, 0); }
		}

		public int ProgramID
		{
			get { return (int)Value(this.programComboBox, -1); }
		}

		public DateTime StartTime
		{
			get { return this.startTimePicker.Value; }
		}

		public DateTime EndTime
		{
			get { return this.endTimePicker.Value; }
		}

		public string StorageID
		{
			// The storage list holds plain strings, not Items, so the selection is cast directly.
			// It is null when no storage exists.
			get { return (string)this.storageComboBox.SelectedItem; }
		}

		public string FileName
		{
			get { return this.fileNameTextBox.Text; }
		}
	}
}
