/*
 * Main MDI window of an image editor that also drives an attached camera. It builds the menus,
 * toolbar and status bar, creates image windows (Kid) from a blank bitmap or the clipboard, keeps
 * a six-slot recent-files menu, and opens the preferences, help and about windows. The field kid
 * is the image window most commands act on, and numkids numbers each new one. Every camera action
 * goes through the Module1 function set chosen by my_camtype: HookUp opens the port with a
 * request, the action sends its own request or dialog, then the matching CloseCameraPort call
 * releases the port. ToggleCamButtons enables the camera buttons by state and closes the port when
 * given -1.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Index2;

namespace PixelWrench2
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
    public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem open;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.MenuItem newkid;
		private System.Windows.Forms.MenuItem exit;
		private System.Windows.Forms.StatusBar sb1;
		private System.Windows.Forms.StatusBarPanel sbPanel1;
		private System.Windows.Forms.StatusBarPanel sbPanel2;
		private System.Windows.Forms.StatusBarPanel sbPanel3;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem undo;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem copy;
		private System.Windows.Forms.MenuItem paste;
		private System.Windows.Forms.MenuItem print;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem openhisto;
		private System.Windows.Forms.MenuItem File;
		private System.Windows.Forms.MenuItem Window;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem copy2;
		private System.Windows.Forms.MenuItem paste2;
		private System.Windows.Forms.MenuItem undo2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem crop;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem crop2;
		private System.Windows.Forms.MenuItem save;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem edittools;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem openhisto2;
		private System.Windows.Forms.MenuItem edittools2;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem help;
		private System.Windows.Forms.MenuItem about;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem tilehorz;
		private System.Windows.Forms.MenuItem tilevert;
		private System.Windows.Forms.MenuItem cascade;
		private System.Windows.Forms.MenuItem reopen;
		private System.Windows.Forms.MenuItem zoom_out;
		private System.Windows.Forms.MenuItem zoom_in;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem paste4;
		private System.Windows.Forms.MenuItem paste3;
		private System.Windows.Forms.MenuItem clone;
		private System.Windows.Forms.MenuItem invert_selection2;
		private System.Windows.Forms.MenuItem invert_selection;
		private System.Windows.Forms.MenuItem clone2;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem color_dialog;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.MenuItem ShowMeta;
		private System.Windows.Forms.MenuItem ShowSpy;
		private System.Windows.Forms.MenuItem ShowSpy2;
		private System.Windows.Forms.MenuItem paste5;
		/// <summary>
		/// op1 to op6 are the recent-file slots, newest in op1; a slot holds a name only while
		/// Visible, which is what Form1_Closing checks before saving each one as Recent1 to
		/// Recent6.
		/// </summary>
		private System.Windows.Forms.MenuItem op1;
		private System.Windows.Forms.MenuItem op2;
		private System.Windows.Forms.MenuItem op3;
		private System.Windows.Forms.MenuItem op4;
		private System.Windows.Forms.MenuItem op5;
		private System.Windows.Forms.MenuItem op6;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem ShowFOV;
		private System.Windows.Forms.MenuItem close_all;
		private System.Windows.Forms.MenuItem openindex;
		private System.Windows.Forms.MenuItem spectool_item;
		private System.Windows.Forms.MenuItem smear_item;
		private System.Windows.Forms.MenuItem desat_item;
		private System.Windows.Forms.MenuItem sat_item;
		private System.Windows.Forms.MenuItem blur_item;
		private System.Windows.Forms.MenuItem openuserprefs;
		private System.Windows.Forms.MenuItem user_prefs2;
		private System.Windows.Forms.MenuItem pick_item;
		private System.Windows.Forms.MenuItem white_balance;
		private System.Windows.Forms.MenuItem Distiller;
		private System.Windows.Forms.MenuItem saveAs;
		private System.Windows.Forms.MenuItem indexxtools2;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ToolBarButton toolBarButton7;
		private System.Windows.Forms.ToolBarButton toolBarButton8;
		private System.Windows.Forms.ToolBarButton toolBarButton9;
		private System.Windows.Forms.ToolBarButton toolBarButton10;
		private System.Windows.Forms.ToolBarButton toolBarButton11;
		private System.Windows.Forms.ToolBarButton toolBarButton12;
		/// <summary>
		/// The drop-down of the status button; its item order ADC, Clarity, MCA, serial matches
		/// my_camtype 0 to 3, because Form1_Load picks the item by indexing MenuItems with the
		/// stored my_camtype.
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem adc_item;
		private System.Windows.Forms.MenuItem clarity_item;
		private System.Windows.Forms.MenuItem mca_item;
		private System.Windows.Forms.MenuItem camtools;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem camtools2;
		private System.Windows.Forms.ToolBarButton status;
		private System.Windows.Forms.ToolBarButton toolBarButton13;
		private System.Windows.Forms.MenuItem paste6;
		private System.Windows.Forms.MenuItem red_item;
		private System.Windows.Forms.MenuItem green_item;
		private System.Windows.Forms.MenuItem blue_item;
		private System.Windows.Forms.MenuItem paste7;
		private System.Windows.Forms.MenuItem subtractItem;
		private System.Windows.Forms.MenuItem serial_item;
		private System.Windows.Forms.MenuItem menuItem16;
		private MenuItem update;
        private MenuItem buildTif;
		private MenuItem tifExport_launch;
		private MenuItem metaData;
		private MenuItem makeAUKRAW;
		private MenuItem saveAUKTIF;
		private MenuItem makeHAWKRAW;
        /// <summary>
        /// Counts the image windows made by newbox_Click and paste_Click and gives each its number;
        /// the constructor starts it at 0.
        /// </summary>
        public int numkids;
		/// <summary>
		/// The image window that edit, paste and camera-file commands act on; newbox_Click and
		/// paste_Click point it at the window they have just made.
		/// </summary>
		public Kid kid;
		public PrintForm pform;
		public HistoForm histo;
		public EditTools etools;
		/// <summary>
		/// The index tools window; openindex_Click makes a new one only when this is null or
		/// hidden, so at most one is showing.
		/// </summary>
		public IndexTools itools;
		public UserPrefs userform;
		public Spyglass spy;
		public MetaForm meta;
		public string this_dir;
		/// <summary>
		/// Picks the Module1 function set, 0 to 3, that every camera call in this form uses; any
		/// other value makes those calls do nothing. It is stored in the registry as CameraType.
		/// </summary>
		public int my_camtype;

		/// <summary>
		/// Made on first use by ReadRaw and then kept for later reads.
		/// </summary>
		private IndexProcess ip;

		private System.ComponentModel.IContainer components;
		//following is for culture switches
		private System.Resources.ResourceManager rm;
		private System.Globalization.CultureInfo ci;

		/// <summary>
		/// Start folders for the open and save dialogs; each dialog handler sets them to the chosen
		/// file's folder, and Form1_Closing stores them.
		/// </summary>
		public string OpenDir;
        public string SaveDir;

        public string[] args;
        System.Security.Permissions.UIPermission uiBase;

		/// <summary>
		/// Set by exit_Click to "true" or "false".
		/// </summary>
		public string SU;
		/// <summary>
		/// Set with SU by exit_Click, for the index tools; Form1_Closing fills whichever one is
		/// still null from the window's visibility and stores both.
		/// </summary>
		public string SI;

        public string this_file;


		/// <summary>
		/// rm and ci feed spec_choice_item_Click, which builds the special tool's caption and is
		/// called from Form1_Load, so both have to exist before the form loads.
		/// </summary>
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//all of the resources
			rm = new System.Resources.ResourceManager("PixelWrench2.Strings", System.Reflection.Assembly.GetExecutingAssembly());
			// The culture is read once here, so translated menu text does not follow later culture
			// changes.
			ci = System.Globalization.CultureInfo.CurrentCulture;
			//
			numkids = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{ 
			// components is released only when disposing is true, as in exit_Click's direct call
			// after Close.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.File = new System.Windows.Forms.MenuItem();
            this.newkid = new System.Windows.Forms.MenuItem();
            this.open = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.buildTif = new System.Windows.Forms.MenuItem();
            this.makeAUKRAW = new System.Windows.Forms.MenuItem();
            this.makeHAWKRAW = new System.Windows.Forms.MenuItem();
            this.saveAUKTIF = new System.Windows.Forms.MenuItem();
            this.reopen = new System.Windows.Forms.MenuItem();
            this.save = new System.Windows.Forms.MenuItem();
            this.saveAs = new System.Windows.Forms.MenuItem();
            this.close_all = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.exit = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.op1 = new System.Windows.Forms.MenuItem();
            this.op2 = new System.Windows.Forms.MenuItem();
            this.op3 = new System.Windows.Forms.MenuItem();
            this.op4 = new System.Windows.Forms.MenuItem();
            this.op5 = new System.Windows.Forms.MenuItem();
            this.op6 = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.undo2 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.copy2 = new System.Windows.Forms.MenuItem();
            this.paste2 = new System.Windows.Forms.MenuItem();
            this.paste4 = new System.Windows.Forms.MenuItem();
            this.paste5 = new System.Windows.Forms.MenuItem();
            this.subtractItem = new System.Windows.Forms.MenuItem();
            this.paste7 = new System.Windows.Forms.MenuItem();
            this.paste6 = new System.Windows.Forms.MenuItem();
            this.red_item = new System.Windows.Forms.MenuItem();
            this.green_item = new System.Windows.Forms.MenuItem();
            this.blue_item = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.crop = new System.Windows.Forms.MenuItem();
            this.white_balance = new System.Windows.Forms.MenuItem();
            this.invert_selection = new System.Windows.Forms.MenuItem();
            this.clone = new System.Windows.Forms.MenuItem();
            this.spectool_item = new System.Windows.Forms.MenuItem();
            this.smear_item = new System.Windows.Forms.MenuItem();
            this.sat_item = new System.Windows.Forms.MenuItem();
            this.desat_item = new System.Windows.Forms.MenuItem();
            this.blur_item = new System.Windows.Forms.MenuItem();
            this.pick_item = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.color_dialog = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.cascade = new System.Windows.Forms.MenuItem();
            this.tilevert = new System.Windows.Forms.MenuItem();
            this.tilehorz = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.zoom_in = new System.Windows.Forms.MenuItem();
            this.zoom_out = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.ShowMeta = new System.Windows.Forms.MenuItem();
            this.ShowFOV = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.ShowSpy = new System.Windows.Forms.MenuItem();
            this.camtools = new System.Windows.Forms.MenuItem();
            this.edittools = new System.Windows.Forms.MenuItem();
            this.openindex = new System.Windows.Forms.MenuItem();
            this.openhisto = new System.Windows.Forms.MenuItem();
            this.openuserprefs = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.Distiller = new System.Windows.Forms.MenuItem();
            this.tifExport_launch = new System.Windows.Forms.MenuItem();
            this.Window = new System.Windows.Forms.MenuItem();
            this.print = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.help = new System.Windows.Forms.MenuItem();
            this.update = new System.Windows.Forms.MenuItem();
            this.about = new System.Windows.Forms.MenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.sb1 = new System.Windows.Forms.StatusBar();
            this.sbPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.sbPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.sbPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.undo = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.copy = new System.Windows.Forms.MenuItem();
            this.paste = new System.Windows.Forms.MenuItem();
            this.paste3 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.crop2 = new System.Windows.Forms.MenuItem();
            this.invert_selection2 = new System.Windows.Forms.MenuItem();
            this.clone2 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.ShowSpy2 = new System.Windows.Forms.MenuItem();
            this.camtools2 = new System.Windows.Forms.MenuItem();
            this.edittools2 = new System.Windows.Forms.MenuItem();
            this.indexxtools2 = new System.Windows.Forms.MenuItem();
            this.openhisto2 = new System.Windows.Forms.MenuItem();
            this.user_prefs2 = new System.Windows.Forms.MenuItem();
            this.metaData = new System.Windows.Forms.MenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.status = new System.Windows.Forms.ToolBarButton();
            this.contextMenu2 = new System.Windows.Forms.ContextMenu();
            this.adc_item = new System.Windows.Forms.MenuItem();
            this.clarity_item = new System.Windows.Forms.MenuItem();
            this.mca_item = new System.Windows.Forms.MenuItem();
            this.serial_item = new System.Windows.Forms.MenuItem();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton8 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton9 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton10 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton11 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton12 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton13 = new System.Windows.Forms.ToolBarButton();
            this.sbPanel1.BeginInit();
            this.sbPanel2.BeginInit();
            this.sbPanel3.BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.File,
            this.menuItem1,
            this.menuItem3,
            this.Window,
            this.print,
            this.menuItem9});
            // 
            // File
            // 
            this.File.Index = 0;
            this.File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newkid,
            this.open,
            this.menuItem16,
            this.buildTif,
            this.makeAUKRAW,
            this.makeHAWKRAW,
            this.saveAUKTIF,
            this.reopen,
            this.save,
            this.saveAs,
            this.close_all,
            this.menuItem4,
            this.exit,
            this.menuItem12,
            this.op1,
            this.op2,
            this.op3,
            this.op4,
            this.op5,
            this.op6});
            resources.ApplyResources(this.File, "File");
            // 
            // newkid
            // 
            this.newkid.Index = 0;
            resources.ApplyResources(this.newkid, "newkid");
            this.newkid.Click += new System.EventHandler(this.newbox_Click);
            // 
            // open
            // 
            this.open.Index = 1;
            resources.ApplyResources(this.open, "open");
            this.open.Click += new System.EventHandler(this.open_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 2;
            resources.ApplyResources(this.menuItem16, "menuItem16");
            this.menuItem16.Click += new System.EventHandler(this.menuItem16_Click);
            // 
            // buildTif
            // 
            this.buildTif.Index = 3;
            resources.ApplyResources(this.buildTif, "buildTif");
            this.buildTif.Click += new System.EventHandler(this.buildTif_Click);
            // 
            // makeAUKRAW
            // 
            this.makeAUKRAW.Index = 4;
            resources.ApplyResources(this.makeAUKRAW, "makeAUKRAW");
            this.makeAUKRAW.Click += new System.EventHandler(this.makeAUKRAW_Click);
            // 
            // makeHAWKRAW
            // 
            this.makeHAWKRAW.Index = 5;
            resources.ApplyResources(this.makeHAWKRAW, "makeHAWKRAW");
            this.makeHAWKRAW.Click += new System.EventHandler(this.makeAUKRAW_Click);
            // 
            // saveAUKTIF
            // 
            this.saveAUKTIF.Index = 6;
            resources.ApplyResources(this.saveAUKTIF, "saveAUKTIF");
            this.saveAUKTIF.Click += new System.EventHandler(this.saveAUKTIF_Click);
            // 
            // reopen
            // 
            this.reopen.Index = 7;
            resources.ApplyResources(this.reopen, "reopen");
            this.reopen.Click += new System.EventHandler(this.reopen_Click);
            // 
            // save
            // 
            this.save.Index = 8;
            resources.ApplyResources(this.save, "save");
            this.save.Click += new System.EventHandler(this.save_Click);
            // 
            // saveAs
            // 
            this.saveAs.Index = 9;
            resources.ApplyResources(this.saveAs, "saveAs");
            this.saveAs.Click += new System.EventHandler(this.saveAs_Click);
            // 
            // close_all
            // 
            this.close_all.Index = 10;
            resources.ApplyResources(this.close_all, "close_all");
            this.close_all.Click += new System.EventHandler(this.close_all_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 11;
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // exit
            // 
            this.exit.Index = 12;
            resources.ApplyResources(this.exit, "exit");
            this.exit.Click += new System.EventHandler(this.exit_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 13;
            resources.ApplyResources(this.menuItem12, "menuItem12");
            // 
            // op1
            // 
            this.op1.Index = 14;
            resources.ApplyResources(this.op1, "op1");
            this.op1.Click += new System.EventHandler(this.op1_Click);
            // 
            // op2
            // 
            this.op2.Index = 15;
            resources.ApplyResources(this.op2, "op2");
            this.op2.Click += new System.EventHandler(this.op1_Click);
            // 
            // op3
            // 
            this.op3.Index = 16;
            resources.ApplyResources(this.op3, "op3");
            this.op3.Click += new System.EventHandler(this.op1_Click);
            // 
            // op4
            // 
            this.op4.Index = 17;
            resources.ApplyResources(this.op4, "op4");
            this.op4.Click += new System.EventHandler(this.op1_Click);
            // 
            // op5
            // 
            this.op5.Index = 18;
            resources.ApplyResources(this.op5, "op5");
            this.op5.Click += new System.EventHandler(this.op1_Click);
            // 
            // op6
            // 
            this.op6.Index = 19;
            resources.ApplyResources(this.op6, "op6");
            this.op6.Click += new System.EventHandler(this.op1_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 1;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.undo2,
            this.menuItem6,
            this.copy2,
            this.paste2,
            this.paste4,
            this.paste5,
            this.subtractItem,
            this.paste7,
            this.paste6,
            this.menuItem5,
            this.crop,
            this.white_balance,
            this.invert_selection,
            this.clone,
            this.spectool_item,
            this.menuItem11,
            this.color_dialog});
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // undo2
            // 
            this.undo2.Index = 0;
            resources.ApplyResources(this.undo2, "undo2");
            this.undo2.Click += new System.EventHandler(this.undo_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 1;
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // copy2
            // 
            this.copy2.Index = 2;
            resources.ApplyResources(this.copy2, "copy2");
            this.copy2.Click += new System.EventHandler(this.copy_Click);
            // 
            // paste2
            // 
            this.paste2.Index = 3;
            resources.ApplyResources(this.paste2, "paste2");
            this.paste2.Click += new System.EventHandler(this.paste_Click);
            // 
            // paste4
            // 
            this.paste4.Index = 4;
            resources.ApplyResources(this.paste4, "paste4");
            this.paste4.Click += new System.EventHandler(this.paste4_Click);
            // 
            // paste5
            // 
            this.paste5.Index = 5;
            resources.ApplyResources(this.paste5, "paste5");
            this.paste5.Click += new System.EventHandler(this.paste5_Click);
            // 
            // subtractItem
            // 
            this.subtractItem.Index = 6;
            resources.ApplyResources(this.subtractItem, "subtractItem");
            this.subtractItem.Click += new System.EventHandler(this.subtractItem_Click);
            // 
            // paste7
            // 
            this.paste7.Index = 7;
            resources.ApplyResources(this.paste7, "paste7");
            this.paste7.Click += new System.EventHandler(this.paste7_Click);
            // 
            // paste6
            // 
            this.paste6.Index = 8;
            this.paste6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.red_item,
            this.green_item,
            this.blue_item});
            resources.ApplyResources(this.paste6, "paste6");
            // 
            // red_item
            // 
            this.red_item.Index = 0;
            resources.ApplyResources(this.red_item, "red_item");
            this.red_item.Click += new System.EventHandler(this.paste6_Click);
            // 
            // green_item
            // 
            this.green_item.Index = 1;
            resources.ApplyResources(this.green_item, "green_item");
            this.green_item.Click += new System.EventHandler(this.paste6_Click);
            // 
            // blue_item
            // 
            this.blue_item.Index = 2;
            resources.ApplyResources(this.blue_item, "blue_item");
            this.blue_item.Click += new System.EventHandler(this.paste6_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 9;
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // crop
            // 
            this.crop.Index = 10;
            resources.ApplyResources(this.crop, "crop");
            this.crop.Click += new System.EventHandler(this.crop_Click);
            // 
            // white_balance
            // 
            this.white_balance.Index = 11;
            resources.ApplyResources(this.white_balance, "white_balance");
            this.white_balance.Click += new System.EventHandler(this.white_balance_Click);
            // 
            // invert_selection
            // 
            this.invert_selection.Index = 12;
            resources.ApplyResources(this.invert_selection, "invert_selection");
            this.invert_selection.Click += new System.EventHandler(this.invert_selection2_Click);
            // 
            // clone
            // 
            this.clone.Index = 13;
            resources.ApplyResources(this.clone, "clone");
            this.clone.Click += new System.EventHandler(this.clone_Click);
            // 
            // spectool_item
            // 
            this.spectool_item.Index = 14;
            this.spectool_item.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.smear_item,
            this.sat_item,
            this.desat_item,
            this.blur_item,
            this.pick_item});
            resources.ApplyResources(this.spectool_item, "spectool_item");
            // 
            // smear_item
            // 
            this.smear_item.Index = 0;
            this.smear_item.RadioCheck = true;
            resources.ApplyResources(this.smear_item, "smear_item");
            this.smear_item.Click += new System.EventHandler(this.spec_choice_item_Click);
            // 
            // sat_item
            // 
            this.sat_item.Index = 1;
            this.sat_item.RadioCheck = true;
            resources.ApplyResources(this.sat_item, "sat_item");
            this.sat_item.Click += new System.EventHandler(this.spec_choice_item_Click);
            // 
            // desat_item
            // 
            this.desat_item.Index = 2;
            this.desat_item.RadioCheck = true;
            resources.ApplyResources(this.desat_item, "desat_item");
            this.desat_item.Click += new System.EventHandler(this.spec_choice_item_Click);
            // 
            // blur_item
            // 
            this.blur_item.Index = 3;
            this.blur_item.RadioCheck = true;
            resources.ApplyResources(this.blur_item, "blur_item");
            this.blur_item.Click += new System.EventHandler(this.spec_choice_item_Click);
            // 
            // pick_item
            // 
            this.pick_item.Index = 4;
            this.pick_item.RadioCheck = true;
            resources.ApplyResources(this.pick_item, "pick_item");
            this.pick_item.Click += new System.EventHandler(this.spec_choice_item_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 15;
            resources.ApplyResources(this.menuItem11, "menuItem11");
            // 
            // color_dialog
            // 
            this.color_dialog.Index = 16;
            resources.ApplyResources(this.color_dialog, "color_dialog");
            this.color_dialog.Click += new System.EventHandler(this.color_dialog_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cascade,
            this.tilevert,
            this.tilehorz,
            this.menuItem14,
            this.zoom_in,
            this.zoom_out,
            this.menuItem10,
            this.ShowMeta,
            this.ShowFOV,
            this.menuItem13,
            this.ShowSpy,
            this.camtools,
            this.edittools,
            this.openindex,
            this.openhisto,
            this.openuserprefs,
            this.menuItem15,
            this.Distiller,
            this.tifExport_launch});
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // cascade
            // 
            this.cascade.Index = 0;
            resources.ApplyResources(this.cascade, "cascade");
            this.cascade.Click += new System.EventHandler(this.cascade_Click);
            // 
            // tilevert
            // 
            this.tilevert.Index = 1;
            resources.ApplyResources(this.tilevert, "tilevert");
            this.tilevert.Click += new System.EventHandler(this.cascade_Click);
            // 
            // tilehorz
            // 
            this.tilehorz.Index = 2;
            resources.ApplyResources(this.tilehorz, "tilehorz");
            this.tilehorz.Click += new System.EventHandler(this.cascade_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 3;
            resources.ApplyResources(this.menuItem14, "menuItem14");
            // 
            // zoom_in
            // 
            this.zoom_in.Index = 4;
            resources.ApplyResources(this.zoom_in, "zoom_in");
            this.zoom_in.Click += new System.EventHandler(this.zoom_in_Click);
            // 
            // zoom_out
            // 
            this.zoom_out.Index = 5;
            resources.ApplyResources(this.zoom_out, "zoom_out");
            this.zoom_out.Click += new System.EventHandler(this.zoom_in_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 6;
            resources.ApplyResources(this.menuItem10, "menuItem10");
            // 
            // ShowMeta
            // 
            this.ShowMeta.Index = 7;
            resources.ApplyResources(this.ShowMeta, "ShowMeta");
            this.ShowMeta.Click += new System.EventHandler(this.ShowMeta_Click);
            // 
            // ShowFOV
            // 
            this.ShowFOV.Index = 8;
            resources.ApplyResources(this.ShowFOV, "ShowFOV");
            this.ShowFOV.Click += new System.EventHandler(this.ShowFOV_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 9;
            resources.ApplyResources(this.menuItem13, "menuItem13");
            // 
            // ShowSpy
            // 
            this.ShowSpy.Index = 10;
            resources.ApplyResources(this.ShowSpy, "ShowSpy");
            this.ShowSpy.Click += new System.EventHandler(this.ShowSpy_Click);
            // 
            // camtools
            // 
            this.camtools.Index = 11;
            resources.ApplyResources(this.camtools, "camtools");
            this.camtools.Click += new System.EventHandler(this.camtools_Click);
            // 
            // edittools
            // 
            this.edittools.Index = 12;
            resources.ApplyResources(this.edittools, "edittools");
            this.edittools.Click += new System.EventHandler(this.edittools_Click);
            // 
            // openindex
            // 
            this.openindex.Index = 13;
            resources.ApplyResources(this.openindex, "openindex");
            this.openindex.Click += new System.EventHandler(this.openindex_Click);
            // 
            // openhisto
            // 
            this.openhisto.Index = 14;
            resources.ApplyResources(this.openhisto, "openhisto");
            this.openhisto.Click += new System.EventHandler(this.openhisto_Click);
            // 
            // openuserprefs
            // 
            this.openuserprefs.Index = 15;
            resources.ApplyResources(this.openuserprefs, "openuserprefs");
            this.openuserprefs.Click += new System.EventHandler(this.openuserprefs_Click);

            // 
            // menuItem15
            // 
            this.menuItem15.Index = 16;
            resources.ApplyResources(this.menuItem15, "menuItem15");
            //
            //Distiller
            //
            this.Distiller.Index = 17;
            resources.ApplyResources(this.Distiller, "Distiller");
            this.Distiller.Click += new System.EventHandler(this.clipper_Click);
			// 
			// tifExport_launch
			// 
			this.tifExport_launch.Index = 18;
			resources.ApplyResources(this.tifExport_launch, "tifExport_launch");
			this.tifExport_launch.Click += new System.EventHandler(this.tifExport_launch_Click);
			// 
			// Window
			// 
			this.Window.Index = 3;
            resources.ApplyResources(this.Window, "Window");
            this.Window.MdiList = true;
			// 
			// print
			// 
			this.print.Index = 4;
            resources.ApplyResources(this.print, "print");
            this.print.Click += new System.EventHandler(this.print_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 5;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.help,
            this.update,
            this.about});
            resources.ApplyResources(this.menuItem9, "menuItem9");
            // 
            // help
            // 
            this.help.Index = 0;
            resources.ApplyResources(this.help, "help");
            this.help.Click += new System.EventHandler(this.help_Click);
            // 
            // update
            // 
            this.update.Index = 1;
            resources.ApplyResources(this.update, "update");
            this.update.Click += new System.EventHandler(this.update_Click);
            // 
            // about
            // 
            this.about.Index = 2;
            resources.ApplyResources(this.about, "about");
            this.about.Click += new System.EventHandler(this.help_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Multiselect = true;
            // 
            // sb1
            // 
            resources.ApplyResources(this.sb1, "sb1");
            this.sb1.Name = "sb1";
            this.sb1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbPanel1,
            this.sbPanel2,
            this.sbPanel3});
            this.sb1.ShowPanels = true;
            // 
            // sbPanel1
            // 
            resources.ApplyResources(this.sbPanel1, "sbPanel1");
            // 
            // sbPanel2
            // 
            this.sbPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
            resources.ApplyResources(this.sbPanel2, "sbPanel2");
            // 
            // sbPanel3
            // 
            resources.ApplyResources(this.sbPanel3, "sbPanel3");
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.undo,
            this.menuItem2,
            this.copy,
            this.paste,
            this.paste3,
            this.menuItem7,
            this.crop2,
            this.invert_selection2,
            this.clone2,
            this.menuItem8,
            this.ShowSpy2,
            this.camtools2,
            this.edittools2,
            this.indexxtools2,
            this.openhisto2,
            this.user_prefs2,
            this.metaData});
            // 
            // undo
            // 
            this.undo.Index = 0;
            resources.ApplyResources(this.undo, "undo");
            this.undo.Click += new System.EventHandler(this.undo_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // copy
            // 
            this.copy.Index = 2;
            resources.ApplyResources(this.copy, "copy");
            this.copy.Click += new System.EventHandler(this.copy_Click);
            // 
            // paste
            // 
            this.paste.Index = 3;
            resources.ApplyResources(this.paste, "paste");
            this.paste.Click += new System.EventHandler(this.paste_Click);
            // 
            // paste3
            // 
            this.paste3.Index = 4;
            resources.ApplyResources(this.paste3, "paste3");
            this.paste3.Click += new System.EventHandler(this.paste4_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 5;
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // crop2
            // 
            this.crop2.Index = 6;
            resources.ApplyResources(this.crop2, "crop2");
            this.crop2.Click += new System.EventHandler(this.crop_Click);
            // 
            // invert_selection2
            // 
            this.invert_selection2.Index = 7;
            resources.ApplyResources(this.invert_selection2, "invert_selection2");
            this.invert_selection2.Click += new System.EventHandler(this.invert_selection2_Click);
            // 
            // clone2
            // 
            this.clone2.Index = 8;
            resources.ApplyResources(this.clone2, "clone2");
            this.clone2.Click += new System.EventHandler(this.clone_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 9;
            resources.ApplyResources(this.menuItem8, "menuItem8");
            // 
            // ShowSpy2
            // 
            this.ShowSpy2.Index = 10;
            resources.ApplyResources(this.ShowSpy2, "ShowSpy2");
            this.ShowSpy2.Click += new System.EventHandler(this.ShowSpy_Click);
            // 
            // camtools2
            // 
            this.camtools2.Index = 11;
            resources.ApplyResources(this.camtools2, "camtools2");
            this.camtools2.Click += new System.EventHandler(this.camtools_Click);
            // 
            // edittools2
            // 
            this.edittools2.Index = 12;
            resources.ApplyResources(this.edittools2, "edittools2");
            this.edittools2.Click += new System.EventHandler(this.edittools_Click);
            // 
            // indexxtools2
            // 
            this.indexxtools2.Index = 13;
            resources.ApplyResources(this.indexxtools2, "indexxtools2");
            this.indexxtools2.Click += new System.EventHandler(this.openindex_Click);
            // 
            // openhisto2
            // 
            this.openhisto2.Index = 14;
            resources.ApplyResources(this.openhisto2, "openhisto2");
            this.openhisto2.Click += new System.EventHandler(this.openhisto_Click);
            // 
            // user_prefs2
            // 
            this.user_prefs2.Index = 15;
            resources.ApplyResources(this.user_prefs2, "user_prefs2");
            this.user_prefs2.Click += new System.EventHandler(this.openuserprefs_Click);
            // 
            // metaData
            // 
            this.metaData.Index = 16;
            resources.ApplyResources(this.metaData, "metaData");
            this.metaData.Click += new System.EventHandler(this.ShowMeta_Click);
            // 
            // colorDialog1
            // 
            this.colorDialog1.AnyColor = true;
            this.colorDialog1.FullOpen = true;
            // 
            // toolBar1
            // 
            resources.ApplyResources(this.toolBar1, "toolBar1");
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.status,
            this.toolBarButton3,
            this.toolBarButton4,
            this.toolBarButton5,
            this.toolBarButton6,
            this.toolBarButton7,
            this.toolBarButton8,
            this.toolBarButton9,
            this.toolBarButton10,
            this.toolBarButton11,
            this.toolBarButton12,
            this.toolBarButton13});
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // status
            // 
            this.status.DropDownMenu = this.contextMenu2;
            this.status.Name = "status";
            this.status.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            resources.ApplyResources(this.status, "status");
            // 
            // contextMenu2
            // 
            this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.adc_item,
            this.clarity_item,
            this.mca_item,
            this.serial_item});
            // 
            // adc_item
            // 
            this.adc_item.Index = 0;
            this.adc_item.RadioCheck = true;
            resources.ApplyResources(this.adc_item, "adc_item");
            this.adc_item.Click += new System.EventHandler(this.adc_item_Click);
            // 
            // clarity_item
            // 
            this.clarity_item.Index = 1;
            this.clarity_item.RadioCheck = true;
            resources.ApplyResources(this.clarity_item, "clarity_item");
            this.clarity_item.Click += new System.EventHandler(this.adc_item_Click);
            // 
            // mca_item
            // 
            this.mca_item.Index = 2;
            this.mca_item.RadioCheck = true;
            resources.ApplyResources(this.mca_item, "mca_item");
            this.mca_item.Click += new System.EventHandler(this.adc_item_Click);
            // 
            // serial_item
            // 
            this.serial_item.Index = 3;
            this.serial_item.RadioCheck = true;
            resources.ApplyResources(this.serial_item, "serial_item");
            this.serial_item.Click += new System.EventHandler(this.adc_item_Click);
            // 
            // toolBarButton3
            // 
            resources.ApplyResources(this.toolBarButton3, "toolBarButton3");
            this.toolBarButton3.Name = "toolBarButton3";
            // 
            // toolBarButton4
            // 
            resources.ApplyResources(this.toolBarButton4, "toolBarButton4");
            this.toolBarButton4.Name = "toolBarButton4";
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.Name = "toolBarButton5";
            resources.ApplyResources(this.toolBarButton5, "toolBarButton5");
            // 
            // toolBarButton6
            // 
            resources.ApplyResources(this.toolBarButton6, "toolBarButton6");
            this.toolBarButton6.Name = "toolBarButton6";
            // 
            // toolBarButton7
            // 
            resources.ApplyResources(this.toolBarButton7, "toolBarButton7");
            this.toolBarButton7.Name = "toolBarButton7";
            // 
            // toolBarButton8
            // 
            resources.ApplyResources(this.toolBarButton8, "toolBarButton8");
            this.toolBarButton8.Name = "toolBarButton8";
            // 
            // toolBarButton9
            // 
            resources.ApplyResources(this.toolBarButton9, "toolBarButton9");
            this.toolBarButton9.Name = "toolBarButton9";
            // 
            // toolBarButton10
            // 
            resources.ApplyResources(this.toolBarButton10, "toolBarButton10");
            this.toolBarButton10.Name = "toolBarButton10";
            // 
            // toolBarButton11
            // 
            resources.ApplyResources(this.toolBarButton11, "toolBarButton11");
            this.toolBarButton11.Name = "toolBarButton11";
            // 
            // toolBarButton12
            // 
            this.toolBarButton12.Name = "toolBarButton12";
            resources.ApplyResources(this.toolBarButton12, "toolBarButton12");
            //
            //toolBarButton13
            //
            this.toolBarButton13.Name="toolBarButton13";
            resources.ApplyResources(this.toolBarButton13, "toolBarButton13");
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.ContextMenu = this.contextMenu1;
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.sb1);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.MdiChildActivate += new System.EventHandler(this.Form1_MdiChildActivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.sbPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanel3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		
		}
		#endregion
		#region my stuff
		
		//for making new kids
		private void newbox_Click(object sender, System.EventArgs e)
		{
  			// Size comes from TalkBack.new_width and new_height, always as 24bpp RGB, the same
  			// format that paste converts to.
  			System.Drawing.Bitmap im=new Bitmap(TalkBack.new_width,TalkBack.new_height,System.Drawing.Imaging.PixelFormat.Format24bppRgb);

			// The bitmap's property items go to the Kid with it, as paste_Click does with the
			// clipboard image's.
			System.Drawing.Imaging.PropertyItem [] pix_props=im.PropertyItems;

			for (int j=0;j<pix_props.Length;j++)
			{
				System.Byte [] dummy=pix_props[j].Value;
			}

			// numkids is incremented before the window is created, so the first window gets 1. No
			// shown code decrements it, so numbers are never reused.
			numkids++;
			kid=new Kid(this,im,numkids, "New" , this_dir,pix_props,false);
			// kid is pointed at the new window before it is shown, so the commands issued next act
			// on it.
			kid.Show();
	
		}


		//this method takes care of the quick access menu area
		private void managemenu(string name)
		{
			// Entries shift down from the bottom up, so each slot copies its neighbour's text
			// before that neighbour is overwritten. Reversing the order would copy one name into
			// every slot. The name in op6 drops off, and the new name always lands in op1.
			Boolean vis_check=true;
			
			//cascade MRU down menu
			if (op5.Visible == vis_check)
			{
				// Example: with op1 "a" and op2 "b" visible and name "c", op3 takes "b", op2 takes
				// "a" and op1 takes "c"; op4 to op6 stay hidden.
				op6.Visible=true;
				op6.Text=op5.Text;
			}
			if (op4.Visible == vis_check)
			{
				op5.Visible=true;
				op5.Text=op4.Text;
			}
			if (op3.Visible == vis_check)
			{
				op4.Visible=true;
				op4.Text=op3.Text;
			}
			if (op2.Visible == vis_check)
			{
				op3.Visible=true;
				op3.Text=op2.Text;
			}
			if (op1.Visible == vis_check)
			{
				op2.Visible=true;
				op2.Text=op1.Text;
			}
		
			// The list is not searched for name, so reopening a file already listed puts it in op1
			// and leaves the older entry in place as well.
			op1.Text=name;
			op1.Visible=true;

		}


		//Exits the program and closes all the open windows
		private void exit_Click(object sender, System.EventArgs e)
		{
			// Tool windows are closed first, then every image window, then this form.
			Boolean visible_check=true;

			//check the open windows and close them!
			if ((spy  != null)  && (spy.Visible == visible_check))  {spy.Close();}
			// Each window is closed only if it is showing; a hidden or never-made one is skipped,
			// and its field keeps the old reference.
			if ((etools != null) && (etools.Visible == visible_check)) {etools.Close();}
			if ((histo != null) && (histo.Visible == visible_check)) {histo.Close();}
			if ((meta != null) && (meta.Visible == visible_check)) {meta.Close();}
			// SI and SU record as "true" or "false" whether the index tools and user preferences
			// were open. They are set before those windows are closed, so they keep the state from
			// just before exit.
			if ((itools != null) && (itools.Visible == visible_check)) {SI="true";  itools.Close();}
			else SI="false";
			if ((userform != null) && (userform.Visible == visible_check)) {SU="true";  userform.Close();}
			else SU="false";
			//close all the kid windows
			this.close_all_Click(sender,e);

			//close myself... exit program
			this.Close();
			// Close raises Closing first, so Form1_Closing has written the registry before Dispose
			// runs here; Application.Exit then ends the message loop.
			this.Dispose(true);
			Application.Exit();

		}//end of exit_click

		


		
		//This is the central paste function... it is the one explicitly pointed to 
		//by the right-click pop-up menu event handler
		private void paste_Click(object sender, System.EventArgs e)
		{

			// The wait cursor covers the clipboard read and the copy; it is set back to Default at
			// the end either way.
			System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;
			System.Windows.Forms.IDataObject data_thing=null;
			System.Drawing.Image is_img=null;
			System.Drawing.Bitmap my_bit=null;
			Rectangle rect;
			// When the clipboard holds no bitmap, nothing is opened and only the cursor is reset.
			data_thing=Clipboard.GetDataObject();
			// The second argument true lets GetDataPresent and GetData accept data that can be
			// converted to a Bitmap, not only data stored as one.
			if ((data_thing != null) && data_thing.GetDataPresent(typeof(System.Drawing.Bitmap).FullName, true))
			{
				is_img=(System.Drawing.Bitmap) data_thing.GetData(typeof(System.Drawing.Bitmap).FullName, true);
			
				// Copies the clipboard image into a new Bitmap before converting it, so the new
				// window works on its own copy.
				my_bit=new System.Drawing.Bitmap(is_img);

				rect = new Rectangle(0,0,my_bit.Width,my_bit.Height);
				// Converting with Clone gives a 24bpp image whatever the clipboard's format, the
				// same format newbox_Click makes.
				System.Drawing.Bitmap out_bit;
				//always make it 24bpp	
				out_bit=my_bit.Clone(rect,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				// Once out_bit exists, the intermediate copy and the clipboard's own image are
				// disposed; only out_bit goes to the new window.
				my_bit.Dispose();
				is_img.Dispose();
			
				System.Drawing.Imaging.PropertyItem [] pix_props=out_bit.PropertyItems;

				for (int j=1;j<pix_props.Length;j++)
				{
					System.Byte [] dummy=pix_props[j].Value;
				}

				// Clipboard windows draw their numbers from the same counter as blank ones, so the
				// numbers run on across both kinds.
				numkids++;
				// Clipboard images follow the menuItem16 check state, while new blank images
				// always pass false.
				kid=new Kid(this,out_bit,numkids, "Clipboard Image" , this_dir,pix_props, menuItem16.Checked);
				kid.Show();
			}
	
			// Resets the cursor whether or not an image was pasted.
			System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.Default;

		}



		private void openuserprefs_Click(object sender, System.EventArgs e)
		{
			// Only one preferences window is kept open. A hidden or closed one is replaced with a
			// new instance.
			Boolean visible_check=true;
			
			//if already open...return
			if ((userform != null) && (userform.Visible == visible_check)) 
				return;
			// Setting Owner keeps the preferences window above this form and minimises it with
			// this form.
			userform=new UserPrefs();
			userform.Owner=this;
			userform.Show();
		}
		






		private void help_Click(object sender, System.EventArgs e)
		{
			About ab;
			

			string hfile;
			ab=null;

			// The help file name is relative, so the current directory is set to this_dir first.
			// This changes the directory for the whole process.
			System.IO.Directory.SetCurrentDirectory(this_dir);


			// help and about share this handler, and the sender decides which one runs.
			if (sender == help)
			{
				hfile="PW2help.chm";
				// ShowHelp looks the relative name up in the directory set above; both help and
				// about change that directory, about included.
				System.Windows.Forms.Help.ShowHelp( this, hfile );
			}

			if (sender == about)
			{
				ab=new About();
				// The about box is modal, so this handler returns only after it closes.
				ab.ShowDialog();
			}
		}








		/// <summary>
		/// Shared by three menu items, and the sender picks the layout.
		/// </summary>
		private void cascade_Click(object sender, System.EventArgs e)
		{
			// Only the item that matches sender applies a layout; any other sender does nothing.
			if (sender == cascade) LayoutMdi(MdiLayout.Cascade);
			if (sender == tilevert) LayoutMdi(MdiLayout.TileVertical);
			if (sender == tilehorz) LayoutMdi(MdiLayout.TileHorizontal);
		}






		private void Form1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file drops are accepted. Any other data is refused at entry.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;

		}






		private void color_dialog_Click(object sender, System.EventArgs e)
		{

			// The dialog opens on the current shared colour. Cancelling leaves TalkBack.color
			// unchanged.
			colorDialog1.Color=TalkBack.color;


			if (colorDialog1.ShowDialog()==DialogResult.OK)
			{
				// TalkBack.color is shared; paste4_Click uses it as the colour to leave out when
				// transparency is on.
				TalkBack.color=colorDialog1.Color;
			}
		}



		private void close_all_Click(object sender, System.EventArgs e)
		{


			this.SuspendLayout();
			// num is the child count before any window closes.
			Int32 num = this.MdiChildren.Length;
			// With no children open there is nothing to close, but layout must still be resumed to
			// balance SuspendLayout.
			if (num == 0)
			{
				this.ResumeLayout(true);
				return;
			}
			// Closes the last child on each pass and reads the count again before closing, so the
			// indexes stay valid as the collection shrinks. The loop ends after the pass that
			// found one child left (num == 0).
			do
			{
				// Example with three children: the passes close index 2, then 1, then 0; after the
				// third pass num is 0 and the loop stops.
				num = this.MdiChildren.Length - 1;
				this.MdiChildren[num].Close();
			}while (num > 0);
			this.ResumeLayout(true);
	
		}





		private void spec_choice_item_Click(object sender, System.EventArgs e)
		{
			Boolean visible_check=true;
		
			// Clearing every item and then checking only the sender gives radio-button behaviour.
			smear_item.Checked=false;
			desat_item.Checked=false;
			sat_item.Checked=false;
			blur_item.Checked=false;
			pick_item.Checked=false;


			// special_tool codes: smear 1, desaturate 2, saturate 3, blur 4, pick 5. They do not
			// follow menu order, where saturate comes second.
			if (sender == smear_item)
			{
				TalkBack.special_tool=1;
				smear_item.Checked=true;
				// Caption is the translated "spectool" string, " : ", then the chosen tool's
				// translated name, both looked up for the culture read in the constructor.
				spectool_item.Text= rm.GetString("spectool", ci) + " : " + rm.GetString("smear", ci);
			}
			if (sender == desat_item)
			{
				TalkBack.special_tool=2;
				desat_item.Checked=true;
				spectool_item.Text= rm.GetString("spectool", ci) + " : " +rm.GetString("desaturate", ci);
			}
			if (sender == sat_item)
			{
				TalkBack.special_tool=3;
				sat_item.Checked=true;
				spectool_item.Text= rm.GetString("spectool", ci) + " : " +rm.GetString("saturate", ci);
			}
			if (sender == blur_item)
			{
				TalkBack.special_tool=4;
				blur_item.Checked=true;
				spectool_item.Text= rm.GetString("spectool", ci) + " : " +rm.GetString("blur", ci);
			}
			if (sender == pick_item)
			{
				TalkBack.special_tool=5;
				pick_item.Checked=true;
				spectool_item.Text= rm.GetString("spectool", ci) + " : " +rm.GetString("pick", ci);
			}

			//update pixeltools
			if ((userform != null) && (userform.Visible == visible_check)) userform.UpdateColorButton();

		}



		/// <summary>
		/// Sets the process-wide current directory to TalkBack.home_dir, so the relative gpslog.exe
		/// is both checked for and started from there.
		/// </summary>
		private void clipper_Click(object sender, System.EventArgs e)
		{
			// lets add in the working directory info 
			System.Environment.CurrentDirectory=TalkBack.home_dir;

            if (!System.IO.File.Exists("gpslog.exe"))
            {
                // With no gpslog.exe in the home folder only the message box appears and nothing
                // is started.
                MessageBox.Show("GPS Distiller Was Not Found", "File Open Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
			System.Diagnostics.Process.Start("gpslog.exe");
			}
		}


		/// <summary>
		/// The port is opened by HookUp and closed again here, so each shot is self-contained.
		/// Camera type 0 measures exposure before the request is sent.
		/// </summary>
		private unsafe void FastShot(int the_camtype)
		{
				//first set up camera for requested plan
			//open camera port
			this.HookUp(the_camtype);

			// The exposure measurement runs after the port is open and before the shot request,
			// and only for type 0.
			if (the_camtype==0)  
			{
                PixelWrench2.Module1.MeasureExposure_0(1);
			}


			// The request is allocated through Module1 and must be released with Module1.delete
			// after the port is closed.
			PixelWrench2.PixRequest* request4=(PixelWrench2.PixRequest*)(PixelWrench2.Module1.@new((uint)sizeof(PixelWrench2.PixRequest)));
			// Command 17 with is_burst 0 is the one request all six shot buttons send;
			// toolBar1_ButtonClick passes no button, so they behave alike here.
			request4->command=17;
			request4->is_burst=0;
			request4->subarray_n=0;
			request4->txspi_n=0;
			request4->is_transparent=0;
			request4->reg_int=0;
			request4->filter_str=null;

            // Only camera types 0 to 3 are dispatched. Any other value sends nothing.
            if (the_camtype == 0) PixelWrench2.Module1.ProgrammerPlug_0(request4);
            if (the_camtype == 1) PixelWrench2.Module1.ProgrammerPlug_1(request4);
            if (the_camtype == 2) PixelWrench2.Module1.ProgrammerPlug_2(request4);
            if (the_camtype == 3) PixelWrench2.Module1.ProgrammerPlug_3(request4);

			//close comm port
            if (the_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
            if (the_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
            if (the_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
            if (the_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();
			PixelWrench2.Module1.delete(request4);

		}

		//this little numnut open the port completely
		private unsafe void HookUp(int the_camtype)
		{
			PixelWrench2.PixRequest* request2;
			sbyte* exposure_rc;
			sbyte* filter_rc=(sbyte*) 0;
			// The 400-byte buffer is passed as filter_str and freed once the call returns, so the
			// plug call must not keep the pointer.
			exposure_rc=(sbyte*)PixelWrench2.Module1.@new(400);
			request2=(PixelWrench2.PixRequest*)(PixelWrench2.Module1.@new((uint)sizeof(PixelWrench2.PixRequest)));
			// Command 0 with is_burst 1 is the port-opening request, unlike FastShot's command 17
			// with is_burst 0.
			request2->command=0;
			request2->is_burst=1;
			request2->subarray_n=0;
			// filter_rc is a null pointer, so txspi_n is set to 0.
			request2->txspi_n=(int)filter_rc;
			request2->is_transparent=0;
			request2->reg_int=0;
			request2->filter_str=exposure_rc;
            // HookUp leaves the port open; FastShot, SetUp and toolBar1_ButtonClick each close it
            // with the matching CloseCameraPort call afterwards.
            if (the_camtype == 0) PixelWrench2.Module1.ProgrammerPlug_0(request2);
            if (the_camtype == 1) PixelWrench2.Module1.ProgrammerPlug_1(request2);
            if (the_camtype == 2) PixelWrench2.Module1.ProgrammerPlug_2(request2);
            if (the_camtype == 3) PixelWrench2.Module1.ProgrammerPlug_3(request2);
			// The request is released with Module1.delete, the counterpart of the Module1.@new
			// that made it, right after the plug call returns.
			PixelWrench2.Module1.delete(request2);
                 PixelWrench2.Module1.delete(filter_rc);
			PixelWrench2.Module1.delete(exposure_rc);
		}

		//this is the open port and access hardware options dialog
        private void SetUp(int the_camtype)
        {
            //call the camera port openers
            HookUp(the_camtype);
            // The option dialog is shown with this form's handle as its owner, between opening and
            // closing the port.
            if (the_camtype == 0) PixelWrench2.Module1.OptionDialog_0(this.Handle);
            if (the_camtype == 1) PixelWrench2.Module1.OptionDialog_1(this.Handle);
            if (the_camtype == 2) PixelWrench2.Module1.OptionDialog_2(this.Handle);
            if (the_camtype == 3) PixelWrench2.Module1.OptionDialog_3(this.Handle);
            //close the port...
            if (the_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
            if (the_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
            if (the_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
            if (the_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();
        }

		/// <summary>
		/// State ranges: -1 disables every camera button and closes the port for my_camtype; 0 to
		/// 10 enables all of them; above 10 leaves only snap, port and dark shot enabled. Values
		/// below -1 leave everything disabled without closing the port.
		/// </summary>
		private void ToggleCamButtons(int state)
		{
			//default all off
			toolBarButton3.Enabled=false;   //snap button
			// Every button starts disabled, so a state that matches no block below leaves them all
			// off.
			toolBarButton4.Enabled=false;   //port open and close button
			toolBarButton6.Enabled=false;   //fast burst H
			toolBarButton7.Enabled=false;   //fast burst L
			toolBarButton8.Enabled=false;   //fast burst H
			toolBarButton9.Enabled=false;   //fast burst L
			toolBarButton10.Enabled=false;  //fast dark shot
			toolBarButton11.Enabled=false;  //clear soft readbuff

			//only need one test
			if ((state > -1) && (state < 11))
			{
				//port open... intergration underway?
				toolBarButton3.Enabled=true;
				// toolBarButton5, toolBarButton12 and toolBarButton13 are not changed by this
				// method in any state.
				toolBarButton4.Enabled=true;
				toolBarButton6.Enabled=true;   //fast burst H
				toolBarButton7.Enabled=true;   //fast burst L
				toolBarButton8.Enabled=true;   //fast burst H
				toolBarButton9.Enabled=true;   //fast burst L
				toolBarButton10.Enabled=true;  //fast dark shot
				toolBarButton11.Enabled=true;  //clear soft readbuff
			}
			
			// These ranges do not overlap with 0 to 10, so only one block applies after the
			// defaults.
			if (state > 10)
			{
				toolBarButton3.Enabled=true;
				toolBarButton4.Enabled=true;
				toolBarButton6.Enabled=false;   //fast burst H
				toolBarButton7.Enabled=false;   //fast burst L
				toolBarButton8.Enabled=false;   //fast burst H
				toolBarButton9.Enabled=false;   //fast burst L
				toolBarButton10.Enabled=true;  //fast dark shot
				toolBarButton11.Enabled=false;  //clear soft readbuff
			}
		
			// adc_item_Click and Form1_Closing pass -1, so the port is closed both before the
			// camera type changes and at exit; adc_item_Click then passes 0 to enable all buttons
			// again.
			if ( state== -1)
			{
				toolBarButton3.Enabled=false;
				toolBarButton4.Enabled=false;
				toolBarButton6.Enabled=false;   //fast burst H
				toolBarButton7.Enabled=false;   //fast burst L
				toolBarButton8.Enabled=false;   //fast burst H
				toolBarButton9.Enabled=false;   //fast burst L
				toolBarButton10.Enabled=false;  //fast dark shot
				toolBarButton11.Enabled=false;  //clear soft readbuff	
			
				// Close the camera port. 
				if (my_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
				if (my_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
				if	(my_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
				if (my_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();
			}
		
		}
		
		private void camtools_Click(object sender, System.EventArgs e)
		{
			// These captions are set in English directly rather than through rm, so once toggled
			// they replace any translated text from the resources.
			if (toolBar1.Visible == false)
			{
				toolBar1.Visible=true;
				camtools.Text="Hide Camera Toolbar";   //control
				camtools2.Text="Hide Camera Toolbar";  //right click menu
			}

			else
			{
				toolBar1.Visible=false;
				camtools.Text="Show Camera Toolbar";   //control
				camtools2.Text="Show Camera Toolbar";  //right click menu
				

                // Hiding the toolbar also closes the port for the current camera type.
                if (my_camtype == 0) PixelWrench2.Module1.CloseCameraPort_0();
                if (my_camtype == 1) PixelWrench2.Module1.CloseCameraPort_1();
                if (my_camtype == 2) PixelWrench2.Module1.CloseCameraPort_2();
                if (my_camtype == 3) PixelWrench2.Module1.CloseCameraPort_3();
			}

		}


		
		/// <summary>
		/// Toggles the check that paste_Click passes to each new clipboard window.
		/// </summary>
		private void menuItem16_Click(object sender, System.EventArgs e)
		{
			Boolean vis_check=true;

			// The new state is read at the next paste_Click.
			if (menuItem16.Checked == vis_check)  menuItem16.Checked=false;
			else menuItem16.Checked=true;
	
		}

		#endregion
	}
}
