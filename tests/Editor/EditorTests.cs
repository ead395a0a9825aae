/*
 * Drives the editor's main window FDock in-process through Windows Forms on a fresh copy of the
 * editor sample, set up with the same calls the program makes at start. Open copies the sample,
 * sets the static CConfig paths, loads the translations, initialises the plug-in managers, loads
 * home.hs3, then shows the window and returns it. Tests reach views, grids and dialogs by walking
 * control trees (Find, Panel, View, Node), trigger menu items and keys, and check the saved
 * project.xml. Pump handles window messages, and OnDialog answers a modal dialog through a timer
 * that must be set up before the click that opens it. Several tests run the converter from
 * ConverterTests on the editor's output.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using de.welvavia.config_lib;
using de.welvavia.config_net;
using de.welvavia.config_net.data;
using de.welvavia.config_net.ui.grid;
using Tests.Converter;

namespace Tests.Editor
{
    /// <summary>
    /// The editor's main window on a copy of the editor's sample (stubs/sample/editor), started
    /// with the calls Program.Main makes.
    /// </summary>
    [Collection("ConfigLib")]
    public class EditorTests
    {
        /// <summary>
        /// The folder of the copy made by the last Open; Save and the tests read project.xml and
        /// plug-in files from it, also after the form has been closed.
        /// </summary>
        string myDir;

        static void Copy(string _from, string _to)
        {
            // Copies every file below _from and keeps its relative path by cutting _from's length
            // off the full name; _to does not have to exist.
            foreach (string f in Directory.GetFiles(_from, "*", SearchOption.AllDirectories))
            {
                string to = _to + f.Substring(_from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
        }

        /// <summary>Opens a copy of the sample, its project.xml changed by _edit, with the installed content of _quad (default stubs/quad).</summary>
        FDock Open(string _transferLog = null, string _quad = null, Func<string, string> _edit = null)
        {
            // Each Open gets a new GUID folder, so a second Open in the same test starts from an
            // unchanged sample, and myDir then points at the new copy.
            myDir = Path.Combine(Path.GetTempPath(), "ed_" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(ConverterTests.Repo, "stubs", "sample", "editor"), myDir);
            string project = Path.Combine(myDir, "home", "quadconfig", "project.xml");
            // _edit gets the whole project.xml text before anything reads the file.
            if (_edit != null) File.WriteAllText(project, _edit(File.ReadAllText(project)));
            // A prepared transfer.log is written before the window starts, so the message panel
            // shows its messages as soon as it loads.
            if (_transferLog != null)
            {
                Directory.CreateDirectory(Path.Combine(myDir, "home", "quadconfig", "transfer"));
                File.WriteAllText(Path.Combine(myDir, "home", "quadconfig", "transfer", "transfer.log"), _transferLog);
            }
            string exe = AppDomain.CurrentDomain.BaseDirectory;
            string quad = _quad ?? Path.Combine(ConverterTests.Repo, "stubs", "quad");
            // Settings path, error log and config.xml come first; the plug-in, template, client
            // and image paths set afterwards under _quad replace whatever config.xml set.
            CConfig.SettingsPath = myDir;
            CLog.Error.Init(Path.Combine(myDir, "error.log"));
            CConfig.readConfigData(Path.Combine(myDir, "config.xml"));
            // With AskBeforeDelete false, miDelete removes an item without a confirmation box that
            // would block the test.
            CConfig.AskBeforeDelete = false;
            CConfig.PluginPath = Path.Combine(quad, "plugins\\");
            CConfig.TemplatePath = Path.Combine(quad, "templates\\");
            CConfig.ClientPath = Path.Combine(quad, "client\\");
            CConfig.ImagesPath = Path.Combine(quad, "client\\preview\\de\\");
            // German texts are loaded because assertions compare German translations, such as the
            // Benutzergruppe tooltip.
            CTranslate.Lng.LanguageCode = "de";
            CTranslate.Lng.Open(Path.Combine(exe, "language.xml"));
            CTranslate.Help.LanguageCode = "de";
            CTranslate.Help.Open(Path.Combine(exe, "shorthelp.xml"));
            // The form exists before the managers are initialised and the project is loaded;
            // messages logged while loading are shown by ShowMsgCache once InitDockPanel has
            // created the message panel.
            FDock form = new FDock();
            CPlugInManager.PlugIns.Init(CConfig.PluginPath, EPlugInType.ePlugIn);
            CPlugInManager.Templates.Init(CConfig.TemplatePath, EPlugInType.eTemplate);
            CPlugInManager.MenuImages.Init(CConfig.ClientPath, EPlugInType.eIcon);
            CXamlManager.Manager.Init(CConfig.ImagesPath);
            form.LoadProject(Path.Combine(myDir, "home.hs3"));
            form.InitDockPanel();
            form.ShowMsgCache();
            CTransfer.State.WatchProject(CHsProject.Project.ProjectPath);
            form.Show();
            // One DoEvents lets the shown window handle its first messages before the test acts on
            // it.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Lets the window handle its messages; with _done, until it holds (a preview loads
        /// asynchronously, and Mono's PictureBox refuses a second load while one runs).
        /// </summary>
        static void Pump(Func<bool> _done = null)
        {
            // The loop always runs at least 20 rounds of 10 ms. With _done it goes on while _done
            // is false, up to 1000 rounds (about 10 s), and returns without failing if _done never
            // becomes true.
            for (int i = 0; i < 20 || (_done != null && !_done() && i < 1000); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        static T Find<T>(Control _c, bool _visible = false) where T : Control
        {
            // A depth-first search that returns the first control of type T, the root included;
            // with _visible only visible controls match, which picks the grid's active editor over
            // hidden ones.
            if (_c is T && (!_visible || _c.Visible)) return (T)_c;
            foreach (Control c in _c.Controls)
            {
                T t = Find<T>(c, _visible);
                if (t != null) return t;
            }
            return null;
        }

        static T Panel<T>(FDock _form)
        {
            // Docked panels are not child controls, so they are taken from the DockPanel's
            // Contents; First throws if no panel of type T is docked.
            return Find<DockPanel>(_form).Contents.OfType<T>().First();
        }

        /// <summary>Opens the view of the type as FDockTree does and returns its tree.</summary>
        static TreeView View(FDock _form, int _type)
        {
            // OnShowWindow opens the view of the type; its tree is then found among the docked
            // contents by its Tag, which holds the view's data type.
            Panel<FDockTree>(_form).OnShowWindow(_type);
            Pump();
            return Find<DockPanel>(_form).Contents.OfType<DockContent>()
                .Select(d => Find<TreeView>(d)).First(t => t != null && t.Tag is int && (int)t.Tag == _type);
        }

        static TreeNode Node(TreeNodeCollection _nodes, string _text)
        {
            // A depth-first search by exact text in which the first match wins, so texts that
            // repeat must be looked up below a known parent, as the room lookup in the first test
            // does.
            foreach (TreeNode n in _nodes)
            {
                if (n.Text == _text) return n;
                TreeNode r = Node(n.Nodes, _text);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>Opens the node's context menu and clicks the item.</summary>
        static void Menu(TreeNode _node, string _item)
        {
            // The node is selected first, as a right click would do, so that the menu acts on it.
            _node.TreeView.SelectedNode = _node;
            Pump();
            ContextMenuStrip cms = _node.ContextMenuStrip;
            cms.Show(_node.TreeView, _node.Bounds.Location);
            // Checks that the item is both offered and enabled for this node before clicking it;
            // the assertion message names the item.
            Assert.True(cms.Items[_item].Visible && cms.Items[_item].Enabled, _item);
            cms.Items[_item].PerformClick();
            cms.Close();
            Pump();
        }

        /// <summary>Selects the node in its view and the grid's row of the field (after _done, see Pump).</summary>
        static CMyGrid Row(FDock _form, TreeNode _node, int _field, Func<bool> _done = null)
        {
            // The grid shows the selected node's object; _done lets the caller wait for
            // asynchronous work such as a preview load before the row is selected.
            _node.TreeView.SelectedNode = _node;
            Pump(_done);
            CMyGrid grid = Find<CMyGrid>(Panel<FDockGrid>(_form));
            // Rows are found by field number; selecting with focus opens the row's editor, which
            // the tests then reach with Find(grid, true).
            grid.SelectAndFocusProperty(grid.FindProperty(_field), true);
            return grid;
        }

        /// <summary>Chooses the object in the selection dialog once the grid has opened it.</summary>
        static void PickObject(string _text)
        {
            // The handler is registered before the caller clicks the grid's button, because the
            // dialog is modal and the click returns only after it closes.
            OnDialog<FSelectObject>(d =>
            {
                TreeView tv = (TreeView)d.Controls.Find("tvObjects", true)[0];
                tv.SelectedNode = Node(tv.Nodes, _text);
                ((Button)d.Controls.Find("btnSelect", true)[0]).PerformClick();
            });
        }

        string Save(FDock _form)
        {
            ((ToolStripMenuItem)_form.MainMenuStrip.Items["miProject"]).DropDownItems["miSave"].PerformClick();
            string x = File.ReadAllText(Path.Combine(myDir, "home", "quadconfig", "project.xml"));
            return x;
        }

        [Fact]
        public void SampleOpensWithObjectsInViewsAndPanels()
        {
            // The plug-in folder is a copy in which the quadservice package's plugin_config.dll
            // has been deleted, so that loading logs a message about it.
            string quad = Path.Combine(Path.GetTempPath(), "quad_" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(ConverterTests.Repo, "stubs", "quad"), quad);
            File.Delete(Path.Combine(quad, "plugins", "data", "quadservice", "plugin_config.dll"));
            FDock form = Open(null, quad);
            try
            {
                // The title is APP_TITLE with the export's file name filled in.
                Assert.Equal(string.Format(CQCSystem.APP_TITLE, "home.hs3"), form.Text);
                TreeView rooms = View(form, CQuadRoom.DataType);
                // The room view nests floor, room and device entry; the device entry's object
                // holds the device's caption.
                TreeNode light = Node(Node(Node(rooms.Nodes, "Ground floor").Nodes, "Living room").Nodes, "Light");
                Assert.Equal("Ceiling light", (light.Tag as CQuadRoomDevice).DeviceCaption);
                Assert.NotNull(Node(View(form, CQuadDevice.DataType).Nodes, "Ceiling light"));
                TreeNode folder = Node(View(form, CHsCobjectEIB.DataType).Nodes, "Licht");
                Assert.IsType<CFolder>(folder.Tag);
                // Export objects appear in folders taken from their path, so the folder Licht
                // holds Wohnzimmer.
                Assert.Equal("Wohnzimmer", folder.Nodes[0].Text);
                foreach (DockContent panel in new DockContent[] { Panel<FDockTree>(form), Panel<FDockGrid>(form), Panel<FDockSub>(form), Panel<FDockMsg>(form), Panel<FDockPreview>(form) })
                    Assert.True(panel.Visible, panel.Name);
                // logged while the project loaded, before the message panel existed: the service package lacks its config class
                Assert.Contains(Find<ListView>(Panel<FDockMsg>(form)).Items.Cast<ListViewItem>(), i => i.Text.Contains("plugin_config.dll"));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void NewRoomFromTreeMenuAppearsAndIsSaved()
        {
            FDock form = Open();
            try
            {
                TreeNode floor = Node(View(form, CQuadRoom.DataType).Nodes, "Ground floor");
                // miNew2 on a floor adds a room as the floor's last child and selects it; the
                // saved XML then holds room 72 on floor 63.
                Menu(floor, "miNew2");
                TreeNode room = floor.Nodes[floor.Nodes.Count - 1];
                Assert.Same(room, room.TreeView.SelectedNode);
                Assert.True((room.Tag as CQuadRoom).IsRoom);
                Assert.Contains("<room id=\"72\" floorid=\"63\"", Save(form));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void DeleteDuplicateAndCopyPasteChangeTheProject()
        {
            FDock form = Open();
            try
            {
                TreeView users = View(form, CQuadUser.DataType);
                // Admin is duplicated, the second user is copied and pasted onto the group node,
                // giving three users both in the project and under the first node. Deleting the
                // first child leaves two, and the saved file lacks id 61 but holds the Admin
                // copies 72 and 73, so the deleted node was the original user 61.
                Menu(Node(users.Nodes, "Admin"), "miDuplicate");
                Menu(users.Nodes[0].Nodes[1], "miCopy");
                Menu(users.Nodes[0], "miPaste");
                Assert.Equal(3, CHsProject.Project.GetData(CQuadUser.DataType).Count);
                Assert.Equal(3, users.Nodes[0].Nodes.Count);
                Menu(users.Nodes[0].Nodes[0], "miDelete");
                Assert.Equal(2, users.Nodes[0].Nodes.Count);
                string xml = Save(form);
                Assert.DoesNotContain("<user id=\"61\"", xml);
                Assert.Contains("<user id=\"72\" caption=\"Admin\"", xml);
                Assert.Contains("<user id=\"73\" caption=\"Admin\"", xml);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void GridEditReachesObjectAndProjectFile()
        {
            FDock form = Open();
            try
            {
                TreeNode room = Node(View(form, CQuadRoom.DataType).Nodes, "Living room");
                // Text typed into field 10's editor is committed when field 13 is selected; it
                // then reaches the object, the tree node's text and the saved file.
                CMyGrid grid = Row(form, room, 10);
                Find<TextBox>(grid, true).Text = "Kitchen";
                grid.SelectAndFocusProperty(grid.FindProperty(13), true);
                Assert.Equal("Kitchen", (room.Tag as CQuadRoom).Caption);
                Assert.Equal("Kitchen", room.Text);
                Assert.Contains("caption=\"Kitchen\"", Save(form));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void UseTimerOfADeviceWithTimerIdIsSaved()
        {
            FDock form = Open();
            try
            {
                TreeNode light = Node(View(form, CQuadDevice.DataType).Nodes, "Ceiling light");
                CMyGrid grid = Row(form, light, 12);
                Assert.NotNull(grid.FindProperty(12));
                // Space is sent to the grid's panel through the protected OnKeyDown, as a key
                // press would arrive; it sets UseTimer, and the save writes usetimer together with
                // the device's timer id.
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Find<Panel>(grid), new object[] { new KeyEventArgs(Keys.Space) });
                Assert.True((light.Tag as CQuadDevice).UseTimer);
                Assert.Contains("usetimer=\"True\" timerid=\"1000000001\"", Save(form));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void GroupSelectorSetsUserGroupMask()
        {
            FDock form = Open();
            try
            {
                TreeNode room = Node(View(form, CQuadRoom.DataType).Nodes, "Living room");
                CMyGrid grid = Row(form, room, 12);
                // The dialog clears all groups with btnNothing, checks the second list entry and
                // confirms; the mask is then 2, bit 1 for the second group, and the save writes
                // usergrps="2".
                OnDialog<FGroupSelector>(dlg =>
                {
                    ((Button)dlg.Controls.Find("btnNothing", true)[0]).PerformClick();
                    Find<CheckedListBox>(dlg).SetItemChecked(1, true);
                    ((Button)dlg.Controls.Find("btnOk", true)[0]).PerformClick();
                });
                // The visible button in the grid row opens the group selector; OnDialog answers it
                // while PerformClick is still waiting.
                Find<Button>(grid, true).PerformClick();
                Assert.Equal(2L, (room.Tag as CQuadRoom).Groups.GetMask());
                Assert.Contains("caption=\"Living room\" usergrps=\"2\"", Save(form));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>Acts on the modal dialog of type T once it is open (T Form: also a message box).</summary>
        static void OnDialog<T>(Action<T> _act) where T : Form
        {
            // Polls every 100 ms for a visible modal form of type T. The first match stops the
            // timer, runs _act and closes the form if _act left it open. Without a match the timer
            // keeps running.
            Timer t = new Timer { Interval = 100 };
            t.Tick += delegate
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dlg == null) return;
                t.Stop();
                _act(dlg);
                if (dlg.Visible) dlg.Close();
            };
            t.Start();
        }

        static void Key(CMyGrid _grid, Keys _key)
        {
            // Builds a WM_KEYDOWN (0x100) message for the grid's handle and passes it to the
            // protected ProcessKeyPreview, so the key reaches the grid without real keyboard
            // input.
            object[] m = { Message.Create(_grid.Handle, 0x100, (IntPtr)_key, IntPtr.Zero) };
            typeof(Control).GetMethod("ProcessKeyPreview", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(_grid, m);
        }

        /// <summary>
        /// A menu's room link cleared with Delete and chosen again through the object tree and
        /// through the fast select (a letter typed in the link), and another image chosen in the
        /// image dialog, which preselects the current file.
        /// </summary>
        [Fact]
        public void SelectionDialogsSetLinkAndImageFromGrid()
        {
            FDock form = Open();
            try
            {
                PictureBox preview = Find<PictureBox>(Panel<FDockPreview>(form));
                TreeNode node = Node(View(form, CQuadMenu.DataType).Nodes, "Rooms");
                // Waits until the preview is visible and records its first image, so that Row can
                // wait for the menu's own preview to replace it, because a second load is refused
                // while one is running.
                Pump(() => preview.Visible);
                object root = preview.Image;
                CMyGrid grid = Row(form, node, 41, () => preview.Image != root);
                CQuadMenu menu = node.Tag as CQuadMenu;
                // Delete clears the room link to id 0, and the object dialog then sets it to
                // Living room, id 64.
                Key(grid, Keys.Delete);
                Assert.Equal(0, menu.Room.GetID());
                PickObject("Living room");
                Find<Button>(grid, true).PerformClick();
                Assert.Equal(64, menu.Room.GetID());

                // After the link is cleared again, the letter L goes through the fast select. Any
                // FSelectObject it opens is confirmed unchanged, and the link ends at 64 again.
                Key(grid, Keys.Delete);
                OnDialog<FSelectObject>(d => ((Button)d.Controls.Find("btnSelect", true)[0]).PerformClick());
                Key(grid, Keys.L);
                Assert.Equal(64, menu.Room.GetID());

                // In field 13's image dialog the handler records whether the current file is the
                // only selected item and the first one, then selects the second item, which the
                // test expects to be spot.xaml.
                grid.SelectAndFocusProperty(grid.FindProperty(13), true);
                bool preselected = false;
                OnDialog<FSelectImage>(d =>
                {
                    ListView lv = Find<ListView>(d);
                    preselected = lv.SelectedItems.Count == 1 && lv.SelectedIndices[0] == 0;
                    lv.Items[0].Selected = false;
                    lv.Items[1].Selected = true;
                    ((Button)d.Controls.Find("btnOk", true)[0]).PerformClick();
                });
                Find<Button>(grid, true).PerformClick();
                Assert.True(preselected);
                Assert.Equal("spot.xaml", menu.Image.GetFile());
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A link cleared with Delete changes the project, so closing the editor saves it.
        /// </summary>
        [Fact]
        public void LinkClearedWithDeleteIsSavedOnClosing()
        {
            FDock form = Open();
            try
            {
                PictureBox preview = Find<PictureBox>(Panel<FDockPreview>(form));
                TreeNode node = Node(View(form, CQuadMenu.DataType).Nodes, "Rooms");
                Pump(() => preview.Visible);
                object root = preview.Image;
                // Delete is the only change; the file is read after Close, so the assertion shows
                // that closing saved the cleared link.
                Key(Row(form, node, 41, () => preview.Image != root), Keys.Delete);
            }
            finally
            {
                form.Close();
            }
            Assert.Contains("room=\"0\"", File.ReadAllText(Path.Combine(myDir, "home", "quadconfig", "project.xml")));
        }

        /// <summary>
        /// The converter's transfer.log of the sample with a broken rule (a user group outside
        /// 1..60) and no menu: its fatal and warning messages, translated, filtered and selected.
        /// </summary>
        [Fact]
        public void MessagePanelShowsConverterMessagesFiltersAndSelects()
        {
            string project = File.ReadAllText(Path.Combine(ConverterTests.Repo, "stubs", "sample", "editor", "home", "quadconfig", "project.xml"));
            // The editor sample's project.xml, with user group 61 and its menu elements removed by
            // the regex, is converted in check mode; its log is then passed to Open, so the panel
            // shows one fatal message and one warning.
            string home = ConverterTests.Convert("check", s => System.Text.RegularExpressions.Regex.Replace(
                project.Replace("usergrp=\"1\"", "usergrp=\"61\""), "<menu .*/>", ""));
            FDock form = Open(File.ReadAllText(Path.Combine(home, "quadconfig", "transfer", "transfer.log")));
            try
            {
                FDockMsg msg = Panel<FDockMsg>(form);
                ListView list = Find<ListView>(msg);
                // Messages are counted by icon key: error.ico for the fatal one, warning.ico for
                // the warning.
                Func<string, int> count = k => list.Items.Cast<ListViewItem>().Count(i => i.ImageKey == k);
                Assert.Equal(1, count("error.ico"));
                Assert.Equal(1, count("warning.ico"));
                ToolStripButton errors = (ToolStripButton)Find<ToolStrip>(msg).Items["tsbError"];
                // tsbError works as a toggle: the first click hides the errors, the second shows
                // them again.
                errors.PerformClick();
                Assert.Equal(0, count("error.ico"));
                Assert.Equal(1, count("warning.ico"));
                errors.PerformClick();
                ListViewItem error = list.Items.Cast<ListViewItem>().First(i => i.ImageKey == "error.ico");
                // The tooltip is the translated text of the key with object 61 filled in; in
                // German it starts with Benutzergruppe.
                Assert.Equal(string.Format(CTranslate.Lng.Translate("#transfer.kfusergoor"), CHsProject.Project.GetItemByID(61, false)), error.ToolTipText);
                Assert.StartsWith("Benutzergruppe", error.ToolTipText);
                error.Selected = true;
                // miGoto on the selected message opens the users view and selects the object the
                // message names.
                list.ContextMenuStrip.Items["miGoto"].PerformClick();
                TreeView users = View(form, CQuadUser.DataType);
                Assert.Equal("Admin", users.SelectedNode.Text);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The sample's Service instance gets its object through the grid row of its config class
        /// (stubs/QuadServiceConfig); the saved data file reaches the converter's output.
        /// </summary>
        [Fact]
        public void ServiceObjectSetInGridIsSavedAndSubmitted()
        {
            FDock form = Open();
            string xml;
            try
            {
                // Row 1001 comes from the service's config class; picking Wohnzimmer stores the
                // object in the plug-in data file quadservice_67.xml as myko 100.
                CMyGrid grid = Row(form, Node(View(form, CQuadPlugin.DataType).Nodes, "Service"), 1001);
                PickObject("Wohnzimmer");
                Find<Button>(grid, true).PerformClick();
                xml = Save(form);
            }
            finally
            {
                form.Close();
            }
            // The plug-in folder is checked for the data file and an error.log without errors,
            // then passed to Convert, so the converter copies the file into
            // hsupload/quad/plugins/project.
            string plugins = Path.Combine(myDir, "home", "quadconfig", "plugins");
            Assert.Contains("<myko id=\"100\" />", File.ReadAllText(Path.Combine(plugins, "quadservice_67.xml")));
            Assert.DoesNotContain("<error ", File.ReadAllText(Path.Combine(plugins, "error.log")));
            string log = Path.Combine(myDir, "error.log");
            Assert.DoesNotContain("Plug-in", File.Exists(log) ? File.ReadAllText(log) : "");
            string home = ConverterTests.Convert("submit", s => xml, plugins);
            Assert.Contains("<state>0</state>", File.ReadAllText(Path.Combine(home, "quadconfig", "transfer", "transfer.log")));
            Assert.Contains("<myko id=\"100\" />", File.ReadAllText(Path.Combine(home, "hsupload", "quad", "plugins", "project", "quadservice_67.xml")));
        }

        /// <summary>
        /// An item that fails while the project is written, and a project.xml that could be read
        /// only in part (its counter missing), leave project.xml as it was.
        /// </summary>
        [Fact]
        public void FailedSaveAndPartlyReadProjectKeepTheFile()
        {
            FDock form = Open();
            string file = Path.Combine(myDir, "home", "quadconfig", "project.xml");
            string before = File.ReadAllText(file);
            try
            {
                TreeNode room = Node(View(form, CQuadRoom.DataType).Nodes, "Living room");
                CMyGrid grid = Row(form, room, 10);
                // First case: a control character in the caption makes writing the item fail, so
                // Save leaves the file as it was.
                Find<TextBox>(grid, true).Text = "Kitchen\u0001";
                grid.SelectAndFocusProperty(grid.FindProperty(13), true);
                Assert.Equal(before, Save(form));
            }
            finally
            {
                form.Close();
            }

            // Second case: the info element loses its mid attribute, so the project is only partly
            // read; the save is refused with a box that OnDialog answers as any modal form, and
            // the file stays unchanged.
            form = Open(null, null, s => s.Replace("<info mid=\"70\" ", "<info "));
            file = Path.Combine(myDir, "home", "quadconfig", "project.xml");
            before = File.ReadAllText(file);
            try
            {
                bool refused = false;
                OnDialog<Form>(d => refused = true);
                Assert.Equal(before, Save(form));
                Assert.True(refused);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The host renames a new export onto the old one: the window's thread reloads it and its
        /// new object is an export object. An export that can't be read keeps the objects.
        /// </summary>
        [Fact]
        public void RenamedExportIsReloadedOnTheWindowThread()
        {
            FDock form = Open();
            try
            {
                string hs3 = Path.Combine(myDir, "home.hs3");
                // With home.hs3 moved away, the reload must keep the loaded objects, so item 100
                // is still there.
                File.Move(hs3, hs3 + ".old");
                CHsProject.Project.ReloadHS3();
                Assert.NotNull(CHsProject.Project.GetHs3Item(100));

                // The new export adds an object line with id 102 before the end marker.
                File.WriteAllText(hs3, File.ReadAllText(hs3 + ".old").Replace("<@END>", "11002|102|EIB\\Licht\\Kueche|0|0|0|1||||||||1/1/2|1|0|1|1||0|0\r\n<@END>"));
                int thread = 0;
                CHsProject.Project.OnHS3Changed += delegate { thread = System.Threading.Thread.CurrentThread.ManagedThreadId; };
                // Mono's watcher reports a rename as deleted and created; the rename is raised here
                // from a thread of its own, as the watcher raises it on Windows.
                System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // The watcher comes from CHsProject's private field, and its protected OnRenamed
                // is invoked on a new thread; the handler records which thread ran OnHS3Changed.
                FileSystemWatcher watcher = (FileSystemWatcher)typeof(CHsProject).GetField("_WatchProject", hidden).GetValue(CHsProject.Project);
                System.Threading.Thread raise = new System.Threading.Thread(() => typeof(FileSystemWatcher).GetMethod("OnRenamed", hidden)
                    .Invoke(watcher, new object[] { new RenamedEventArgs(WatcherChangeTypes.Renamed, myDir, "home.hs3", "home.hs3.new") }));
                raise.Start();
                Pump(() => thread != 0);
                // The handler must have run on the test's window thread, and the reload must have
                // brought in item 102.
                Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, thread);
                Assert.NotNull(CHsProject.Project.GetHs3Item(102));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void SavedProjectIsReadByTheConverter()
        {
            FDock form = Open();
            string xml;
            try
            {
                // Duplicating the Rooms menu gives two menus; the saved XML contains a qgipc
                // element, and converting it in submit mode must yield two mnu_item entries.
                Menu(Node(View(form, CQuadMenu.DataType).Nodes, "Rooms"), "miDuplicate");
                xml = Save(form);
            }
            finally
            {
                form.Close();
            }
            Assert.Contains("<qgipc ", xml);
            string home = ConverterTests.Convert("submit", s => xml);
            Assert.Contains("<state>0</state>", File.ReadAllText(Path.Combine(home, "quadconfig", "transfer", "transfer.log")));
            // Splitting on "<mnu_item " gives one part more than there are entries, hence the
            // minus one.
            Assert.Equal(2, File.ReadAllText(Path.Combine(home, "hsupload", "quad", "client", "client_project.xml")).Split(new[] { "<mnu_item " }, StringSplitOptions.None).Length - 1);
        }
    }
}
