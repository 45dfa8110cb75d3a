/*
 * Tests for the windows, using reflection to reach their private fields and event handlers instead
 * of real input. Modal lets a test answer a dialog that a handler opens with a blocking call: a UI
 * timer finds the modal window and closes it or sets its result. The settings test edits values
 * through the dialog's property grid and collection editor, then checks them with a fresh registry
 * accessor after the form is gone. The recorder tests start a ServiceHost, register recordings
 * over remoting, and check the list, context menu and dialogs in RecorderForm, which comes from
 * the assembly under the recorder alias.
 */
extern alias recorder;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Bon.Remoting;
using Xunit;
using RecorderForm = recorder::Bon.RecorderForm;
using StreamServiceTag = recorder::Bon.StreamServiceTag;

namespace Bon.Tests
{
	/// <summary>
	/// The windows, driven through their own handlers (under Xvfb).
	/// </summary>
	public class FormsTests
	{
		/// <summary>
		/// GetField returns null for an unknown name, so a renamed field shows up as a
		/// NullReferenceException here.
		/// </summary>
		private static T Field<T>(object form, string name) =>
			(T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

		/// <summary>
		/// Exceptions from the invoked method arrive wrapped in a TargetInvocationException.
		/// </summary>
		private static object Call(object target, string name, params object[] args) =>
			target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

		/// <summary>
		/// Passes the form as the sender, with empty arguments, as an event handler would receive
		/// them.
		/// </summary>
		private static void Click(object form, string handler) => Call(form, handler, form, EventArgs.Empty);

		/// <summary>
		/// Runs an action that opens a modal window, and handles that window when it shows.
		/// </summary>
		private static void Modal(Action open, Func<Form, bool> handle)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			bool handled = false;
			timer.Tick += (s, e) => {
				// A copy, because the handler may close forms and so change OpenForms during
				// enumeration.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					if (form.Modal && !handled && handle(form)) { handled = true; timer.Stop(); }
			};
			timer.Start();
			try { open(); } finally { timer.Dispose(); }
			Assert.True(handled);
		}

		[Fact]
		public void ExceptionFormShowsException()
		{
			Exception exception;
			// Thrown rather than constructed, so the stack trace includes this test method, which
			// the detail text must show.
			try { throw new InvalidOperationException("Broken", new ArgumentException("Inner")); } catch (Exception ex) { exception = ex; }
			using (var form = new ExceptionForm(exception)) {
				Assert.Equal("System.InvalidOperationException", form.Text);
				Assert.Equal("Broken", Field<Label>(form, "messageLabel").Text);
				string detail = Field<TextBox>(form, "detailTextBox").Text;
				Assert.Contains("System.ArgumentException: Inner", detail);
				Assert.Contains(nameof(ExceptionFormShowsException), detail);
			}
		}

		[Fact]
		public void SettingsDialogSavesSettingsAndShowsEventLog()
		{
			// A known entry to find later in the event log tab.
			Logger.Write("Settings dialog test entry");
			using (var form = new SettingForm()) {
				form.Show();
				object settings = Field<PropertyGrid>(form, "propertyGrid").SelectedObject;
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(settings);
				// The grid exposes 18 settings; adding or removing one changes this count.
				Assert.Equal(18, properties.Count);
				properties["StreamContentType"].SetValue(settings, "video/mp2t");
				properties["ExtraTimeSpan"].SetValue(settings, TimeSpan.FromMinutes(1));
				// Setting and then resetting checks that reset restores the default, which is read
				// back after the dialog closes.
				properties["ExtraTimeSpan"].ResetValue(settings);

				var editor = (UITypeEditor)properties["StoragePaths"].GetEditor(typeof(UITypeEditor));
				using (var storages = (RegistryDictionary)properties["StoragePaths"].GetValue(settings)) {
					// Cleared so that GetItems returns only the one known entry.
					storages.Clear();
					storages["Default"] = "/tmp/{0}.ts";
					// GetItems, CreateInstance and SetItems are protected editor methods, so they
					// are reached by reflection, as the grid's editor would call them.
					var items = ((object[])Call(editor, "GetItems", storages)).Cast<StreamServiceRegistryAccessor.StoragePath>().ToList();
					Assert.Equal(new[] { ("Default", "/tmp/{0}.ts") }, items.Select(i => (i.Name, i.Value)));
					var added = (StreamServiceRegistryAccessor.StoragePath)Call(editor, "CreateInstance", typeof(StreamServiceRegistryAccessor.StoragePath));
					// Only the value is set, so the entry is stored under the name NewStoragePath,
					// which the check below expects.
					added.Value = "/srv/{0}.ts";
					items.Add(added);
					Call(editor, "SetItems", storages, items.ToArray());
				}

				Field<TabControl>(form, "tabControl").SelectedIndex = 1;
				ListView entries = Field<ListView>(form, "eventLogListView");
				// Sub-item 2 is the message column.
				ListViewItem entry = entries.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "Settings dialog test entry");
				entry.Selected = true;
				Modal(() => Click(form, "eventLogListView_DoubleClick"), dialog => {
					if (!(dialog is EventLogDetailForm)) return false;
					dialog.Close();
					return true;
				});
			}
			// A new accessor reads what the dialog stored, after the form has been disposed.
			using (var registry = new StreamServiceRegistryAccessor(false, CultureInfo.InvariantCulture))
			using (RegistryDictionary storages = registry.StoragePaths) {
				Assert.Equal("video/mp2t", registry.StreamContentType);
				Assert.Equal(StreamServiceRegistryAccessor.GetDefaultExtraTimeSpan(), registry.ExtraTimeSpan);
				Assert.Equal("/srv/{0}.ts", storages["NewStoragePath"]);
			}
		}

		private static string[] Row(ListView list, int index) => list.Items[index].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();

		[Fact]
		public void RecorderFormManagesRecordings()
		{
			// A second channel gives the register dialog two channels to choose from.
			using (new TsFolder(("Air", "One", Broadcast.Build()), ("Air", "Two", TsFolder.Stream(16))))
			using (var host = new ServiceHost())
			using (var service = new RemoteStreamService()) {
				var tag = new StreamServiceTag(service, host.RemoteUrl);
				foreach (IRemoteTuner tuner in tag.Tuners) {
					tuner.SetChannel(0, 0, 0);
					// Waits, at most about 5 s per tuner, until the tuner reports the broadcast's
					// event.
					for (int i = 0; i < 100 && !tuner.GetPrograms().Any(p => p.ProgramID == Broadcast.EventID); i++) Thread.Sleep(50);
				}
				DateTime now = DateTime.Now;
				// The missing path makes this recording abort soon after it starts; the next one
				// starts tomorrow and stays waiting.
				Guid aborted = tag.Recorder.RegisterProgram(new Url(host.StreamUrl("Nothing.ts")), 0, 0, 0, -1, now, now.AddHours(1), "Test", "aborted");
				tag.Recorder.RegisterProgram(new Url(host.StreamUrl()), 0, 0, 0, -1, now.AddDays(1), now.AddDays(1).AddHours(1), "Test", "later");
				for (int i = 0; i < 100 && tag.Recorder.GetRecordingStatus(aborted) != RecordingStates.RecordingAborted; i++) Thread.Sleep(50);

				using (var form = new RecorderForm(tag, new[] { tag })) {
					form.Show();
					Assert.Equal("Recorder - " + host.RemoteUrl, form.Text);
					ListView list = Field<ListView>(form, "listView");
					// Tuples of file name, state text and image index, in list order.
					Assert.Equal(new[] { ("later", "Waiting", 0), ("aborted", "Aborted", 4) }, list.Items.Cast<ListViewItem>().Select(i => (i.SubItems[5].Text, i.Text, i.ImageIndex)));

					// The dialog offers the tuner's events only for the channel the tuner is on.
					var programCounts = new int[2];
					Modal(() => Click(form, "addProgramToolStripButton_Click"), dialog => {
						if (dialog.GetType().Name != "RegisterProgramForm") return false;
						ComboBox channels = Field<ComboBox>(dialog, "channelComboBox"), programs = Field<ComboBox>(dialog, "programComboBox");
						// Channel 1 is selected first, so the dialog ends on channel 0 with its
						// program list refilled.
						channels.SelectedIndex = 1;
						programCounts[1] = programs.Items.Count;
						channels.SelectedIndex = 0;
						programCounts[0] = programs.Items.Count;
						Field<TextBox>(dialog, "fileNameTextBox").Text = "added";
						// Setting DialogResult closes the modal dialog with OK, which makes the
						// form register the program.
						dialog.DialogResult = DialogResult.OK;
						return true;
					});
					// Channel 0, where the tuners are, lists 2 programs and channel 1 lists 1.
					Assert.Equal(new[] { 2, 1 }, programCounts);
					Assert.Equal(3, list.Items.Count);
					ListViewItem added = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[5].Text == "added");
					Assert.Equal("Waiting", added.Text);
					// Sub-item 7 holds the stream URL.
					Assert.Contains("/stream/TsFile", added.SubItems[7].Text);

					// The context menu offers what the state allows.
					ContextMenuStrip menu = Field<ContextMenuStrip>(form, "contextMenuStrip");
					// A right click just inside the new row selects it for the menu; the menu is
					// closed at once because only its Tag and item states are checked.
					Call(form, "listView_MouseUp", list, new MouseEventArgs(MouseButtons.Right, 1, added.Position.X + 5, added.Position.Y + 5, 0));
					menu.Close();
					Assert.Same(added.Tag, menu.Tag);
					Assert.True(Field<ToolStripMenuItem>(form, "manualStartToolStripMenuItem").Enabled);
					Assert.False(Field<ToolStripMenuItem>(form, "manualStopToolStripMenuItem").Enabled);
					Click(form, "manualStartToolStripMenuItem_Click");
					Assert.Equal("ManualStart", list.Items.Cast<ListViewItem>().Single(i => i.SubItems[5].Text == "added").Text);
					Click(form, "manualStopToolStripMenuItem_Click");
					Assert.Equal("Stopped", list.Items.Cast<ListViewItem>().Single(i => i.SubItems[5].Text == "added").Text);

					// The confirmation is answered OK, whatever window it is.
					Modal(() => Click(form, "removeProgramToolStripMenuItem_Click"), dialog => {
						dialog.DialogResult = DialogResult.OK;
						return true;
					});
					Click(form, "refreshToolStripButton_Click");
					Assert.Equal(new[] { "later", "aborted" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[5].Text));

					// The aborted row; double-clicking it shows its stored exception in a window
					// titled with the exception's type.
					list.Items[1].Selected = true;
					string shown = null;
					Modal(() => Click(form, "listView_DoubleClick"), dialog => {
						shown = dialog.Text;
						dialog.Close();
						return true;
					});
					Assert.Equal(typeof(System.Net.WebException).FullName, shown);
				}
			}
		}

		[Fact]
		public void RecorderFormShowsDisabledRecorder()
		{
			// The disabled recorder is marked in the window title.
			using (new TsFolder(("Air", "One", TsFolder.Stream(16))))
			using (var host = new ServiceHost(enableRecorder: false))
			using (var service = new RemoteStreamService()) {
				var tag = new StreamServiceTag(service, host.RemoteUrl);
				using (var form = new RecorderForm(tag, new[] { tag }))
					Assert.Equal("Recorder (Disabled) - " + host.RemoteUrl, form.Text);
			}
		}
	}
}
