/*
 * Hosts one pane of a perspective: a title strip above a client area that stacks one page per
 * view, with a tab strip below that appears once the pane has two or more views. The control
 * mirrors its PaneModel: model events add or remove tabs, switch the active view and recolor the
 * pane, while tab clicks, title-strip buttons, keyboard chords and focus changes write back into
 * the model. View controls are built lazily the first time their view is activated, and four
 * hashtables keep views, tabs, pages and view controls linked. TransferView moves a view with its
 * built control and page to another pane without rebuilding it.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Cytera.Mesa.Gui.Util;
using static Cytera.Mesa.Gui.Util.Win32;

#endregion

namespace Cytera.Mesa.Gui.Controls.Perspective
{
	/// <summary>
	/// The control lays itself out vertically: the title strip spans the width and the client area
	/// takes the rest, holding the page stack above the tab strip.
	/// </summary>
	public class PaneControl : StripControl
	{
		#region Inner types

		/// <summary>
		/// Colors applied as one set by ApplyColorScheme. Fields left at Color.Empty are
		/// overwritten per scheme in the constructor, while the two back colors default to system
		/// colors unless a scheme sets them.
		/// </summary>
		public class ColorScheme
		{
			public Color TitleForeColor = Color.Empty;
			public Color TitleBackColor = Color.Empty;
			public Color TitleBorderColor = Color.Empty;
			public Color ClientAreaBackColor = SystemColors.Window;
			public Color ClientAreaBorderColor = Color.Empty;
			public Color DocumentPaneClientAreaBackColor = SystemColors.AppWorkspace;
		}


		/// <summary>
		/// Hidden and Visible are mutually exclusive, since GetDisplayState sets exactly one of
		/// them, and Active and TransferTarget are added on top. ApplyDisplayStateColorScheme
		/// switches on the full combination.
		/// </summary>
		[Flags]
		private enum DisplayState
		{
			Hidden			= 0x0001,
			Visible			= 0x0002,
			Active			= 0x0004,
			TransferTarget	= 0x0008
		}

		#endregion

		#region Shared fields

		// View traversal keys
		public static Keys ViewTraversalKeys = Keys.Tab | Keys.Control;

		// TitleStripControl images
		private static Image PaneInactiveTitleInactiveDownArrowButtonImage;
		private static Image PaneInactiveTitleInactiveMaximizeButtonImage;
		private static Image PaneInactiveTitleInactiveRestoreButtonImage;
		private static Image PaneInactiveTitleInactiveCloseButtonImage;
		private static Image PaneActiveTitleInactiveDownArrowButtonImage;
		private static Image PaneActiveTitleInactiveMaximizeButtonImage;
		private static Image PaneActiveTitleInactiveRestoreButtonImage;
		private static Image PaneActiveTitleInactiveCloseButtonImage;
		private static Image PaneActiveDownArrowButtonImage;
		private static Image PaneActiveMaximizeButtonImage;
		private static Image PaneActiveRestoreButtonImage;
		private static Image PaneActiveCloseButtonImage;

		#endregion

		#region Fields

		private PaneModel _PaneModel;
		private IViewControlFactory _ViewControlFactory;
		private ViewModel _TransferringViewModel;

		private IDictionary _ViewModelTabMap;
		private IDictionary _TabViewModelMap;
		private IDictionary _TabPageMap;
		private IDictionary _ViewModelViewControlMap;

		private TitleStripControl _TitleStripControl;
		private StripControl _ClientArea;
		private PageStackControl _PageStackControl;
		private ListStripControl _TabListStripControl;

		private bool _IsTransferTarget;

		private ColorScheme _HiddenColorScheme;
		private ColorScheme _InactiveColorScheme;
		private ColorScheme _ActiveColorScheme;
		private ColorScheme _TransferTargetVisibleColorScheme;
		private ColorScheme _TransferTargetHiddenColorScheme;

		private int _ViewControlActivationSuspended;
		private int _PreviousSelectedTabIndex;
		private ListStripItem _PreviousSelectedTabItem;

		#endregion

		#region Shared constructors

		/// <summary>
		/// Loads the twelve button images once for the type, so every pane shares the same Image
		/// instances instead of loading its own.
		/// </summary>
		static PaneControl()
		{
			Type type = typeof(PaneControl);
			PaneInactiveTitleInactiveDownArrowButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneInactiveTitleInactiveDownArrowButtonImage.png");
			PaneInactiveTitleInactiveMaximizeButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneInactiveTitleInactiveMaximizeButtonImage.png");
			PaneInactiveTitleInactiveRestoreButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneInactiveTitleInactiveRestoreButtonImage.png");
			PaneInactiveTitleInactiveCloseButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneInactiveTitleInactiveCloseButtonImage.png");
			PaneActiveTitleInactiveDownArrowButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveTitleInactiveDownArrowButtonImage.png");
			PaneActiveTitleInactiveMaximizeButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveTitleInactiveMaximizeButtonImage.png");
			PaneActiveTitleInactiveRestoreButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveTitleInactiveRestoreButtonImage.png");
			PaneActiveTitleInactiveCloseButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveTitleInactiveCloseButtonImage.png");
			PaneActiveDownArrowButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveDownArrowButtonImage.png");
			PaneActiveMaximizeButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveMaximizeButtonImage.png");
			PaneActiveRestoreButtonImage = ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveRestoreButtonImage.png");
			PaneActiveCloseButtonImage =  ImageUtils.LoadImageResource(type, "Resources.Images.PaneControlButtons.PaneActiveCloseButtonImage.png");
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The order matters: child controls and handlers are wired before existing views are
		/// added, and view-control activation is suspended while they are added. As a result, no
		/// view control is built per view; only the model's active view gets one, at the final
		/// ResumeViewControlActivation.
		/// </summary>
		public PaneControl(PaneModel paneModel, IViewControlFactory viewControlFactory, KeyChord closeShortcutKeyChord)
		{
			// This control is very visual... suspend to let it initialize for less "veggies in the soup"
			this.SuspendLayout();

			// Initialize members

			_PaneModel = paneModel;
			_ViewControlFactory = viewControlFactory;
			_ViewControlActivationSuspended = 0;
			_PreviousSelectedTabIndex = -1;

			_TitleStripControl = new TitleStripControl();
			_ClientArea = new StripControl();
			_PageStackControl = new PageStackControl();
			_TabListStripControl = new ListStripControl();

			_ViewModelTabMap = new Hashtable();
			_TabViewModelMap = new Hashtable();
			_TabPageMap = new Hashtable();
			_ViewModelViewControlMap = new Hashtable();

			_HiddenColorScheme = new ColorScheme();
			_HiddenColorScheme.TitleForeColor = Color.Black;
			_HiddenColorScheme.TitleBackColor = Color.LightSlateGray;
			_HiddenColorScheme.TitleBorderColor = Color.LightSlateGray;
			_HiddenColorScheme.ClientAreaBorderColor = Color.LightSlateGray;
			_HiddenColorScheme.ClientAreaBackColor = Color.Gainsboro;

			_InactiveColorScheme = new ColorScheme();
			_InactiveColorScheme.TitleForeColor = SystemColors.InactiveCaptionText;
			_InactiveColorScheme.TitleBackColor = SystemColors.InactiveCaption;
			_InactiveColorScheme.TitleBorderColor = SystemColors.InactiveCaption;
			_InactiveColorScheme.ClientAreaBorderColor = SystemColors.InactiveCaption;

			_ActiveColorScheme = new ColorScheme();
			_ActiveColorScheme.TitleForeColor = SystemColors.ActiveCaptionText;
			_ActiveColorScheme.TitleBackColor = SystemColors.ActiveCaption;
			_ActiveColorScheme.TitleBorderColor = SystemColors.ActiveCaption;
			_ActiveColorScheme.ClientAreaBorderColor = SystemColors.ActiveCaption;

			// Shared by both transfer-target schemes: the visible one uses it only for an empty
			// document pane, the hidden one for any client area.
			Color documentPaneBack = Color.FromArgb(205, 255, 212);
			_TransferTargetVisibleColorScheme = new ColorScheme();
			_TransferTargetVisibleColorScheme.TitleForeColor = Color.White;
			_TransferTargetVisibleColorScheme.TitleBackColor = Color.Green;
			_TransferTargetVisibleColorScheme.TitleBorderColor = Color.Green;
			_TransferTargetVisibleColorScheme.ClientAreaBorderColor = Color.Green;
			_TransferTargetVisibleColorScheme.DocumentPaneClientAreaBackColor = documentPaneBack;

			_TransferTargetHiddenColorScheme = new ColorScheme();
			_TransferTargetHiddenColorScheme.TitleForeColor = Color.White;
			_TransferTargetHiddenColorScheme.TitleBackColor = Color.Green;
			_TransferTargetHiddenColorScheme.TitleBorderColor = Color.Green;
			_TransferTargetHiddenColorScheme.ClientAreaBorderColor = Color.Green;
			_TransferTargetHiddenColorScheme.ClientAreaBackColor = documentPaneBack;

			// Initialize instance members
			
			this.BackColor = SystemColors.Control;

			PaddingBorder = Cytera.Mesa.Gui.Controls.Border.Empty;

			Orientation = Orientation.Vertical;
			_ClientArea.Orientation = Orientation.Vertical;

			this.Controls.Add((Control)_TitleStripControl);
			this.Controls.Add((Control)_ClientArea);
			_ClientArea.Controls.Add((Control)_PageStackControl);
			_ClientArea.Controls.Add((Control)_TabListStripControl);

			SetWidthSpring(_TitleStripControl, true);
			SetWidthSpring(_ClientArea, true);
			SetHeightSpring(_ClientArea, true);

			_ClientArea.SetWidthSpring(_PageStackControl, true);
			_ClientArea.SetHeightSpring(_PageStackControl, true);
			_ClientArea.SetWidthSpring(_TabListStripControl, true);

			_ClientArea.PaddingBorder= new Cytera.Mesa.Gui.Controls.Border(1);

			_TitleStripControl.MouseDown += new MouseEventHandler(TitleStripControl_MouseDown);
			_TitleStripControl.MouseUp += new MouseEventHandler(TitleStripControl_MouseUp);

			_TitleStripControl.InactiveBorder = new Cytera.Mesa.Gui.Controls.Border(1);
			_TitleStripControl.ActiveBorder = new Cytera.Mesa.Gui.Controls.Border(1);

			_TitleStripControl.CustomInactiveTitleInactiveDownArrowButtonImage = PaneInactiveTitleInactiveDownArrowButtonImage;
			_TitleStripControl.CustomInactiveTitleInactiveMaximizeButtonImage = PaneInactiveTitleInactiveMaximizeButtonImage;
			_TitleStripControl.CustomInactiveTitleInactiveRestoreButtonImage = PaneInactiveTitleInactiveRestoreButtonImage;
			_TitleStripControl.CustomInactiveTitleInactiveCloseButtonImage = PaneInactiveTitleInactiveCloseButtonImage;
			// A pane's active-title images are the same whether the pane itself is active or not;
			// only the inactive-title images differ by pane state.
			_TitleStripControl.CustomInactiveTitleActiveDownArrowButtonImage = PaneActiveDownArrowButtonImage;
			_TitleStripControl.CustomInactiveTitleActiveMaximizeButtonImage = PaneActiveMaximizeButtonImage;
			_TitleStripControl.CustomInactiveTitleActiveRestoreButtonImage = PaneActiveRestoreButtonImage;
			_TitleStripControl.CustomInactiveTitleActiveCloseButtonImage = PaneActiveCloseButtonImage;

			_TitleStripControl.CustomActiveTitleInactiveDownArrowButtonImage = PaneActiveTitleInactiveDownArrowButtonImage;
			_TitleStripControl.CustomActiveTitleInactiveMaximizeButtonImage = PaneActiveTitleInactiveMaximizeButtonImage;
			_TitleStripControl.CustomActiveTitleInactiveRestoreButtonImage = PaneActiveTitleInactiveRestoreButtonImage;
			_TitleStripControl.CustomActiveTitleInactiveCloseButtonImage = PaneActiveTitleInactiveCloseButtonImage;
			_TitleStripControl.CustomActiveTitleActiveDownArrowButtonImage = PaneActiveDownArrowButtonImage;
			_TitleStripControl.CustomActiveTitleActiveMaximizeButtonImage = PaneActiveMaximizeButtonImage;
			_TitleStripControl.CustomActiveTitleActiveRestoreButtonImage = PaneActiveRestoreButtonImage;
			_TitleStripControl.CustomActiveTitleActiveCloseButtonImage = PaneActiveCloseButtonImage;

			// The maximize and restore tooltips append the shortcut text produced by the Keys type
			// converter.
			string maximizeRestoreShortcut = "  (" + TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(PerspectiveWindow.PaneWindowStateChangeKeys) + ")";
			string closeShortcut = null;
			// With no close chord, closeShortcut stays null and concatenation leaves the tooltip
			// as plain "Close Active View".
			if (closeShortcutKeyChord != null)
			{
				closeShortcut = "  (" + closeShortcutKeyChord.ToString() + ")";
			}

			_TitleStripControl.DownArrowButtonVisible = true;
			_TitleStripControl.DownArrowButtonToolTipText = "Show View Menu";
			_TitleStripControl.CloseButtonToolTipText = "Close Active View" + closeShortcut;
			_TitleStripControl.MaximizeButtonToolTipText = "Maximize Pane" + maximizeRestoreShortcut;
			_TitleStripControl.RestoreButtonToolTipText = "Restore Pane" + maximizeRestoreShortcut;

			_TitleStripControl.ActiveChanged += new EventHandler(TitleStripControl_ActiveChanged);
			_TitleStripControl.DownArrowButtonClick += new EventHandler(TitleStripControl_DownArrowButtonClick);
			_TitleStripControl.CloseButtonClick += new EventHandler(TitleStripControl_CloseButtonClick);
			_TitleStripControl.Maximized += new EventHandler(TitleStripControl_Maximized);
			_TitleStripControl.Restored += new EventHandler(TitleStripControl_Restored);

			// Hidden until a second view is added; ViewModelAdded shows it for more than one tab
			// and ViewModelRemoved hides it below two.
			_TabListStripControl.Visible = false;
			_TabListStripControl.Padding = new Padding(6, 0, 4, 2);
			_TabListStripControl.SpaceBetweenItems = 1;
			_TabListStripControl.DrawFocus = false;
			_TabListStripControl.MultiSelect = false;
			_TabListStripControl.DragSelect = true;
			_TabListStripControl.AllowDeselect = false;
			_TabListStripControl.TabStop = false;
			_TabListStripControl.CanFocus = false;
			_TabListStripControl.BackColor = Color.FromArgb(255,251,233);
			_TabListStripControl.ItemWidthStyle = ListStripControl.ListStripItemWidthStyle.Compact;
			_TabListStripControl.ItemWidth = 200;
			_TabListStripControl.SelectedItemFont = new Font(_TabListStripControl.Font, FontStyle.Bold);
			_TabListStripControl.SelectedItemForeColor = SystemColors.ControlText;
			_TabListStripControl.SelectedItemBackColor = SystemColors.Control;
			_TabListStripControl.ItemMouseDown += new MouseEventHandler(TabListStripControl_ItemMouseDown);
			_TabListStripControl.ItemMouseUp += new MouseEventHandler(TabListStripControl_ItemMouseUp);
			_TabListStripControl.SelectedIndexChanged += new EventHandler(TabListStripControl_SelectedIndexChanged);
			_TabListStripControl.Items.ListStripItemRemoving += new ListStripControl.ListStripItemEventHandler(TabListStripControl_Items_ListStripItemRemoving);
			_TabListStripControl.FontChanged += new EventHandler(TabListStripControl_FontChanged);

			_PaneModel.ActiveChanged += new EventHandler(PaneModel_ActiveChanged);
			_PaneModel.VisibleChanged += new EventHandler(PaneModel_VisibleChanged);
			_PaneModel.WindowStateChanged += new EventHandler(PaneModel_WindowStateChanged);
			_PaneModel.ActiveViewChanged += new EventHandler(PaneModel_ActiveViewChanged);
			_PaneModel.Views.ViewModelInserted += new ViewModelEventHandler(Views_ViewModelInserted);
			_PaneModel.Views.ViewModelRemoved += new ViewModelEventHandler(Views_ViewModelRemoved);
			_PaneModel.Views.ViewModelsClearing += new EventHandler(Views_ViewModelsClearing);

			// Create all view models nicely

			ViewModel activeViewModel = paneModel.ActiveView;
			SuspendViewControlActivation();
			foreach (ViewModel viewModel in paneModel.Views)
			{
				ViewModelAdded(viewModel);
			}
			
			if (activeViewModel != null)
			{
				paneModel.ActiveView = activeViewModel;
			}

			// This is the point where the active view's control is actually built, because the
			// counter drops back to zero.
			ResumeViewControlActivation();

			UpdateVisibleState();
			UpdateDisplay();

			// Allow view to draw itself and process window messages.
			this.ResumeLayout(false);
		}

		#endregion

		#region Properties

		public PaneModel PaneModel
		{
			get
			{
				return _PaneModel;
			}
		}


		/// <summary>
		/// Toggled by drag-and-drop callers; a change only recolors the pane through UpdateDisplay,
		/// and setting the same value again does nothing.
		/// </summary>
		public bool IsTransferTarget
		{
			get
			{
				return _IsTransferTarget;
			}
			set
			{
				if (_IsTransferTarget != value)
				{
					_IsTransferTarget = value;

					UpdateDisplay();
				}
			}
		}


		internal IViewControlFactory ViewControlFactory
		{
			get
			{
				return _ViewControlFactory;
			}
		}


		internal ListStripControl TabListStripControl
		{
			get
			{
				return _TabListStripControl;
			}
		}


		/// <summary>
		/// Null when there is no active view or when its control has not been built yet, since
		/// controls enter the map only on first activation.
		/// </summary>
		internal ViewControl ActiveViewControl
		{
			get
			{
				ViewModel activeViewModel = PaneModel.ActiveView;
				if (activeViewModel != null)
				{
					return _ViewModelViewControlMap[activeViewModel] as ViewControl;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		#region Events

		public event EventHandler CloseButtonClick;


		public event EventHandler DownArrowButtonClick;


		public event MouseEventHandler TitleMouseDown;


		public event MouseEventHandler TitleMouseUp;


		public event MouseEventHandler TabMouseDown;


		public event MouseEventHandler TabMouseUp;

		#endregion

		#region Public methods

		/// <summary>
		/// The transferring marker is set on both panes so the source's ViewModelRemoved keeps the
		/// control and page alive, and the target's ViewModelAdded does not build a new control.
		/// The page is looked up before the removal because removing the view disposes the source's
		/// tab item. Once the target has created its tab for the view, that tab, the page, the
		/// control and a new Enter handler are registered there. If no control was ever built, the
		/// target builds one when the view is activated. Setting Active last happens after both
		/// markers are cleared, so the target's normal activation path runs.
		/// </summary>
		public void TransferView(ViewModel viewModel, PaneControl targetPaneControl)
		{
			// Add some transferring state to this pane in case it influences layout...
			_TransferringViewModel = viewModel;
			targetPaneControl._TransferringViewModel = viewModel;

			// Move the view over
			ViewControl viewControl = ViewControlFactory.GetCreated(viewModel);
			ListStripItem tabItem = _ViewModelTabMap[viewModel] as ListStripItem;
			PageStackControl.Page page = _TabPageMap[tabItem] as PageStackControl.Page;

			PaneModel.Views.Remove(viewModel);
			viewModel.Active = false;

			targetPaneControl.PaneModel.Views.Add(viewModel);

			if (viewControl != null)
			{
				ListStripItem newListStripItem = targetPaneControl._ViewModelTabMap[viewModel] as ListStripItem;

				targetPaneControl._TabPageMap[newListStripItem] = page;
				targetPaneControl._ViewModelViewControlMap[viewModel] = viewControl;
				targetPaneControl._PageStackControl.Pages.Add(page);

				viewControl.Enter += new EventHandler(targetPaneControl.ViewControl_Enter);
			}

			// Remove transferring state
			_TransferringViewModel = null;
			targetPaneControl._TransferringViewModel = null;

			// Activate the view
			viewModel.Active = true;
		}


		/// <summary>
		/// Prefers the view's content control so keyboard input lands in the content rather than
		/// the view frame.
		/// </summary>
		public void FocusActiveViewControl()
		{
			ViewControl viewControl = ActiveViewControl;

			if (viewControl != null)
			{
				if (viewControl.ContentControl != null)
				{
					viewControl.ContentControl.Focus();
				}
				else
				{
					viewControl.Focus();
				}
			}
		}


		/// <summary>
		/// Calls nest: each call must be matched by ResumeViewControlActivation before activation
		/// runs again.
		/// </summary>
		public void SuspendViewControlActivation()
		{
			_ViewControlActivationSuspended++ ;
		}


		/// <summary>
		/// The counter never goes below zero, and any call that leaves it at zero re-activates the
		/// model's active view, including an unmatched extra call.
		/// </summary>
		public void ResumeViewControlActivation()
		{
			if (_ViewControlActivationSuspended > 0)
			{
				_ViewControlActivationSuspended--;
			}

			if (_ViewControlActivationSuspended == 0 && PaneModel.ActiveView != null)
			{
				ActivateViewControl(PaneModel.ActiveView);
			}
		}

		#endregion

		#region Protected methods

		protected void OnDownArrowButtonClick(EventArgs e)
		{
			if (DownArrowButtonClick != null)
			{ 
				DownArrowButtonClick(this, e);
			}
		}


		protected void OnCloseButtonClick(EventArgs e)
		{
			if (CloseButtonClick != null)
			{ 
				CloseButtonClick(this, e);
			}
		}


		protected void OnTitleMouseDown(MouseEventArgs e)
		{
			if (TitleMouseDown != null)
			{
				TitleMouseDown(this, e);
			}
		}


		protected void OnTitleMouseUp(MouseEventArgs e)
		{
			if (TitleMouseUp != null)
			{
				TitleMouseUp(this, e);
			}
		}


		protected void OnTabMouseDown(MouseEventArgs e)
		{
			if (TabMouseDown != null)
			{
				TabMouseDown(this, e);
			}
		}


		protected void OnTabMouseUp(MouseEventArgs e)
		{
			if (TabMouseUp != null)
			{
				TabMouseUp(this, e);
			}
		}


		/// <summary>
		/// Creates only the tab and its two map entries; the page and view control come later from
		/// ActivateViewControl. A view being transferred in is never activated here, because
		/// TransferView supplies its existing control. Otherwise the control is built when the view
		/// is active or when it is the pane's first tab. Title and state handlers are attached
		/// last, after layout resumes.
		/// </summary>
		protected void ViewModelAdded(ViewModel viewModel)
		{
			SuspendLayout();

			View view = viewModel.View;
			ListStripItem tabItem  = new ListStripItem(GetViewTabText(viewModel), view.SmallIcon);
			tabItem.ToolTipText = viewModel.TitleWithStatusIndicators;
			
			_ViewModelTabMap[viewModel] = tabItem;
			_TabViewModelMap[tabItem] = viewModel;

			_TabListStripControl.Items.Add(tabItem);

			// The active view control will not be created at this point.
			UpdateVisibleState();
			UpdateDisplay();

			if (viewModel != _TransferringViewModel)
			{
				if (viewModel.Active || _TabListStripControl.Items.Count == 1)
				{
					ActivateViewControl(viewModel);
				}
			}

			if (_TabListStripControl.Items.Count > 1)
			{
				_TabListStripControl.Visible = true;
			}

			// Update the title
			UpdateTitle();

			// Allow view to draw itself and process window messages.
			ResumeLayout();

			viewModel.TitleChanged += new EventHandler(ViewModel_TitleChanged);
			viewModel.TitleImageChanged += new EventHandler(ViewModel_TitleImageChanged);
			viewModel.ModifiedChanged += new EventHandler(ViewModel_ModifiedChanged);
			viewModel.ReadOnlyChanged += new EventHandler(ViewModel_ReadOnlyChanged);
		}


		/// <summary>
		/// The page is read from the map before the maps are cleared, since the tab is the only key
		/// to it. For a transferred view, the control and page are taken out of this pane but left
		/// alive for the target pane. For any other view, the control is dropped from the factory's
		/// created set. Focus moves off it if it held focus, and it is detached from its page
		/// before the page is disposed, so disposing the page does not also dispose the control.
		/// The tab item is disposed in both cases.
		/// </summary>
		protected void ViewModelRemoved(ViewModel viewModel)
		{
			SuspendLayout();

			ListStripItem tabItem = _ViewModelTabMap[viewModel] as ListStripItem;
			_TabListStripControl.Items.Remove(tabItem);

			PageStackControl.Page page = _TabPageMap[tabItem] as PageStackControl.Page;
			if (page != null)
			{
				_PageStackControl.Pages.Remove(page);
			}

			_TabViewModelMap.Remove(tabItem);
			_ViewModelTabMap.Remove(viewModel);
			_ViewModelViewControlMap.Remove(viewModel);

			if (_TabListStripControl.Items.Count < 2)
			{
				_TabListStripControl.Visible = false;
			}


			UpdateVisibleState();
			UpdateDisplay();

			ViewControl viewControl = ViewControlFactory.GetCreated(viewModel);
			if (viewControl != null)
			{
				// Runs for transfers too, so this pane stops activating itself when the moved
				// control gains focus.
				viewControl.Enter -= new EventHandler(ViewControl_Enter);
			}

			if (viewModel != _TransferringViewModel)
			{
				if (viewControl != null)
				{
					ViewControlFactory.RemoveCreated(viewModel);
				}

				if (page != null)
				{
					// This might not be the active ViewControl at this point!
					// The Perspective architecture doesn't notify of ViewModel.Active change before removing
					if (viewControl != null)
					{
						// As a minimum, fix focus problems when closing a ViewControl with focus
						if (viewControl.ContainsFocus)
						{
							TopLevelControl.Focus();
						}

						page.Controls.Remove(viewControl);
					}

					page.Dispose();
				}
			}

			tabItem.Dispose();

			// Allow view to draw itself and process window messages.
			ResumeLayout();

			viewModel.TitleChanged -= new EventHandler(ViewModel_TitleChanged);
			viewModel.TitleImageChanged -= new EventHandler(ViewModel_TitleImageChanged);
			viewModel.ModifiedChanged -= new EventHandler(ViewModel_ModifiedChanged);
			viewModel.ReadOnlyChanged -= new EventHandler(ViewModel_ReadOnlyChanged);
		}


		/// <summary>
		/// Builds the view control on first activation, then selects its tab and page and focuses
		/// it. The wait cursor and suspended layouts are restored in the finally block even when
		/// the build bails out early. In that case the tab is not selected and nothing is focused.
		/// </summary>
		protected void ActivateViewControl(ViewModel viewModel)
		{
			if (_ViewControlActivationSuspended > 0)
			{
				return;
			}

			// Throws if the view has no tab, because the dereference below is unconditional.
			ListStripItem tabItem = _ViewModelTabMap[viewModel] as ListStripItem;

			ViewControl viewControl = _ViewModelViewControlMap[viewModel] as ViewControl;
			PageStackControl.Page page = _TabPageMap[tabItem] as PageStackControl.Page;

			if (viewControl == null)
			{
				SuspendLayout();
				_PageStackControl.SuspendLayout();

				// Show the wait cursor
				Cursor cursor = Cursor;
				Cursor = Cursors.WaitCursor;

				// Build the ViewControl
				try
				{
					viewControl = BuildViewControl(viewModel);

					// NOTE: 
					// The activation of a views viewcontrol in Mesa has side-effects
					// which are fundementally evil. The reason behind this is Mesa's
					// implementation of drag and drop views during which views are 
					// setting active themselves when dropped onto a dock to produce
					// a new pane.
					// 
					// To prevent a reactivation within Perspective we check if the 
					// ViewModel is disposed before activating a control. This WILL
					// produce un-existing control state, since SetCreatedViewControl
					// called our control created handler, which initialized the 
					// control to be the pivotal active view/view controller.
					if (viewControl == null || viewControl.IsDisposed || viewModel.IsDisposed)
					{
						return;
					}

					// Entries are written only after the disposal check, so a view that bailed out
					// leaves no stale control or page in the maps.
					_ViewModelViewControlMap[viewModel] = viewControl;

					page = new PageStackControl.Page();
					_PageStackControl.Pages.Add(page);
					_TabPageMap[tabItem] = page;
					InstallViewControl(viewControl, page);
					viewControl.Enter += new EventHandler(ViewControl_Enter);
				}
				finally
				{
					_PageStackControl.ResumeLayout(false);
					ResumeLayout();

					// Restore the cursor
					Cursor = cursor;
				}
			}

			// Set active tabItem
			tabItem.Selected = true;

			// Ensure tab is selected in page stack
			_PageStackControl.SelectedPage = page;

			// Set focus to new view control
			if (viewControl.ContentControl != null)
			{
				viewControl.ContentControl.Focus();
			}
			else
			{
				viewControl.Focus();
			}
		}


		/// <summary>
		/// The created control is handed to the view model right away; that call can run handlers
		/// that affect the view, which is why the caller re-checks disposal afterwards.
		/// </summary>
		protected ViewControl BuildViewControl(ViewModel viewModel)
		{
			ViewControl viewControl = ViewControlFactory.Create(viewModel);
			viewModel.SetCreatedViewControl(viewControl);
			return viewControl;
		}


		/// <summary>
		/// Install runs before the control is parented and InstallComplete after, with layout
		/// suspended throughout and resumed without forcing an immediate layout.
		/// </summary>
		protected void InstallViewControl(ViewControl viewControl, PageStackControl.Page page)
		{
			viewControl.SuspendLayout();
			viewControl.Install();
			viewControl.Dock = DockStyle.Fill;
			page.Controls.Add(viewControl);
			viewControl.InstallComplete();
			viewControl.ResumeLayout(false);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// A mouse activation of an inactive pane is noted before base processing but acted on
		/// afterwards.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			bool activateNow = false;
			if (!this.PaneModel.Active && m.Msg == (int)WM.WM_MOUSEACTIVATE)
			{
				activateNow = true;
			}

			base.WndProc(ref m);

			if (activateNow)
			{
				// Issue an async activate to help drag and drop processing
				BeginInvoke(new MethodInvoker(ActivatePane));
			}
		}
		
		
		protected void ActivatePane()
		{
			this.PaneModel.Active = true;
		}


		/// <summary>
		/// Ctrl+Tab and Ctrl+Shift+Tab cycle tabs, and Ctrl+1 to Ctrl+9 (main row or keypad) pick a
		/// tab by position. Handled keys return true so no other control sees them.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			WM msgId = (WM)msg.Msg;

			// During standard processing the control does not receive these key messages
			// So we capture the message during pre-processing
			if (msgId == WM.WM_KEYFIRST)
			{
				if (keyData == ViewTraversalKeys || keyData == (ViewTraversalKeys|Keys.Shift))
				{
					// ViewControl traversal
					HandleKeyboardViewTraversal();

					// Processed
					return true;
				}
				else if ((keyData & Keys.Control) == Keys.Control)
				{
					// Strips the modifiers so only the key code is compared. Alt is stripped too,
					// so Ctrl+Alt+3 also selects the third tab: D3 minus D1 gives index 2.
					Keys keyMask = keyData & ~(Keys.Shift | Keys.Control | Keys.Alt);

					if (keyMask >= Keys.D1 && keyMask <= Keys.D9)
					{
						// ViewControl selection
						HandleKeyboardViewSelection((int)keyMask - (int)Keys.D1);

						// Processed
						return true;
					}
					else if (keyMask >= Keys.NumPad1 && keyMask <= Keys.NumPad9)
					{
						// ViewControl selection
						HandleKeyboardViewSelection((int)keyMask - (int)Keys.NumPad1);

						// Processed
						return true;
					}
				}
			}

			// Let the control do more standard processing
			return base.ProcessCmdKey(ref msg, keyData);
		}


		/// <summary>
		/// Recomputes the display state, recolors the pane, and syncs the title strip's visibility,
		/// maximize state, active flag and buttons with the model.
		/// </summary>
		private void UpdateDisplay()
		{
			DisplayState displayState = GetDisplayState();

			ApplyDisplayStateColorScheme(displayState);

			// Only document panes hide their title strip when empty; other pane types leave its
			// visibility unchanged here.
			if (this.PaneModel.Pane.PaneType == PaneType.Document)
			{
				if (this.PaneModel.Views.Count == 0)
				{
					_TitleStripControl.Visible = false;
				}
				else
				{
					_TitleStripControl.Visible = true;
				}
			}

			if (this.PaneModel.WindowState == FormWindowState.Maximized)
			{
				_TitleStripControl.State = FormWindowState.Maximized;
			}
			else
			{
				_TitleStripControl.State = FormWindowState.Normal;
			}

			_TitleStripControl.Active = this.PaneModel.Active;
			// The view-menu, maximize and close buttons are shown only while the pane is visible;
			// a hidden pane keeps its title but loses the buttons.
			bool enableButtons = (displayState & DisplayState.Visible) == DisplayState.Visible;
			_TitleStripControl.DownArrowButtonVisible = enableButtons;
			_TitleStripControl.MaximizeButtonVisible = enableButtons;
			_TitleStripControl.CloseButtonVisible = enableButtons;
		}


		/// <summary>
		/// Example: a visible, active pane that is not a transfer target yields Visible | Active,
		/// which selects the active scheme.
		/// </summary>
		private DisplayState GetDisplayState()
		{
			DisplayState result = GetPreferredVisibleState() ? DisplayState.Visible : DisplayState.Hidden;
			result = this.PaneModel.Active ? result | DisplayState.Active : result;
			result = this.IsTransferTarget ? result | DisplayState.TransferTarget : result;
			return result;
		}


		/// <summary>
		/// Hidden combined with Active matches no case, so those panes keep whatever colors they
		/// had before. A transfer target uses the same visible scheme whether active or not.
		/// </summary>
		private void ApplyDisplayStateColorScheme(DisplayState displayState)
		{
			ColorScheme colorScheme = null;
			switch (displayState)
			{
				case DisplayState.Visible:
				{
					colorScheme = _InactiveColorScheme;
					break;
				}
				case DisplayState.Visible | DisplayState.Active:
				{
					colorScheme = _ActiveColorScheme;
					break;
				}
				case DisplayState.Visible | DisplayState.TransferTarget:
				case DisplayState.Visible | DisplayState.Active | DisplayState.TransferTarget:
				{
					colorScheme = _TransferTargetVisibleColorScheme;
					break;
				}
				case DisplayState.Hidden:
				{
					colorScheme = _HiddenColorScheme;
					break;
				}
				case DisplayState.Hidden | DisplayState.TransferTarget:
				{
					colorScheme = _TransferTargetHiddenColorScheme;
					break;
				}
			}

			if (colorScheme != null)
			{
				ApplyColorScheme(colorScheme);
			}
		}


		/// <summary>
		/// An empty document pane takes DocumentPaneClientAreaBackColor instead of
		/// ClientAreaBackColor. For example, the hidden scheme shows AppWorkspace rather than
		/// Gainsboro there. Active and inactive title colors are set identically, because the
		/// scheme already reflects the pane's activity.
		/// </summary>
		private void ApplyColorScheme(ColorScheme colorScheme)
		{
			if (this.PaneModel.Pane.PaneType == PaneType.Document && this.PaneModel.Views.Count == 0)
			{
				_ClientArea.BackColor = colorScheme.DocumentPaneClientAreaBackColor;
			}
			else
			{
				_ClientArea.BackColor = colorScheme.ClientAreaBackColor;
			}

			// The border is rebuilt from the current one with only the color taken from the
			// scheme.
			_ClientArea.Border = new Border(_ClientArea.Border, colorScheme.ClientAreaBorderColor);

			_TitleStripControl.ActiveBackColor = colorScheme.TitleBackColor;
			_TitleStripControl.InactiveBackColor = colorScheme.TitleBackColor;
			_TitleStripControl.ActiveForeColor = colorScheme.TitleForeColor;
			_TitleStripControl.InactiveForeColor = colorScheme.TitleForeColor;
			_TitleStripControl.ActiveBorder = new Border(_TitleStripControl.ActiveBorder, colorScheme.TitleBorderColor);
			_TitleStripControl.InactiveBorder = new Border(_TitleStripControl.InactiveBorder, colorScheme.TitleBorderColor);
		}


		private void UpdateVisibleState()
		{
			Visible = GetPreferredVisibleState();
		}

		/// <summary>
		/// A minimized pane counts as not visible even when the model marks it visible.
		/// </summary>
		private bool GetPreferredVisibleState()
		{
			return(PaneModel.Visible && PaneModel.WindowState != FormWindowState.Minimized);
		}


		private void UpdateTitle()
		{
			UpdateViewTitle(PaneModel.ActiveView);
		}


		/// <summary>
		/// The tab text is refreshed for any view, but the title strip only for the active one.
		/// Called with null while there is no active view, it clears the title strip's text and
		/// image.
		/// </summary>
		private void UpdateViewTitle(ViewModel viewModel)
		{
			string viewTitle = null;
			Image viewTitleImage = null;

			if (viewModel != null)
			{
				viewTitle = viewModel.TitleWithStatusIndicators;
				viewTitleImage = viewModel.TitleImage;

				ListStripItem tabItem = _ViewModelTabMap[viewModel] as ListStripItem;
				if (tabItem != null)
				{
					tabItem.Text = GetViewTabText(viewModel);
					tabItem.ToolTipText = viewTitle;
					tabItem.Image = viewTitleImage;
				}
			}

			if (viewModel == PaneModel.ActiveView)
			{
				_TitleStripControl.Text = viewTitle;
				_TitleStripControl.Image = viewTitleImage;
			}
		}


		/// <summary>
		/// Prefers the short title for the tab and falls back to the full title when the short one
		/// is null or empty.
		/// </summary>
		private string GetViewTabText(ViewModel viewModel)
		{
			string result = viewModel.ShortTitleWithStatusIndicators;
			if (string.IsNullOrEmpty(result))
			{
				result = viewModel.TitleWithStatusIndicators;
			}

			return result;
		}


		/// <summary>
		/// Needs a visible strip, a selection and at least two tabs. The direction comes from the
		/// live Shift state rather than the key data. The index wraps in both directions: with
		/// three tabs, Shift from index 0 goes to 2, and forward from 2 goes to 0.
		/// </summary>
		private void HandleKeyboardViewTraversal()
		{
			if (!_TabListStripControl.Visible || _TabListStripControl.SelectedItems.Count == 0 || _TabListStripControl.Items.Count < 2)
			{
				return ;
			}

			ListStripItem currentItem = _TabListStripControl.SelectedItems[0];
			int currentIndex = currentItem.Index;
			int nextIndex;

			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				nextIndex = currentIndex - 1;
				if (nextIndex == -1)
				{
					nextIndex = _TabListStripControl.Items.Count - 1;
				}
			}
			else
			{
				nextIndex = currentIndex + 1;
				if (nextIndex >= _TabListStripControl.Items.Count)
				{
					nextIndex = 0;
				}
			}

			ListStripItem nextItem = _TabListStripControl.Items[nextIndex];
			// Changing the view is left to the selection: the strip's selection handler pushes the
			// chosen view into the model.
			nextItem.Selected = true;
			nextItem.EnsureVisible();
		}


		/// <summary>
		/// The index is zero-based and comes from a digit chord. Indexes past the last tab are
		/// ignored, so Ctrl+5 with three tabs does nothing, and a single-tab pane ignores digit
		/// chords.
		/// </summary>
		private void HandleKeyboardViewSelection(int tabToSelectIndex)
		{
			if (!_TabListStripControl.Visible || _TabListStripControl.Items.Count < 2 || tabToSelectIndex >= _TabListStripControl.Items.Count)
			{
				return ;
			}

			ListStripItem tabToSelect = _TabListStripControl.Items[tabToSelectIndex];
			tabToSelect.Selected = true;
			tabToSelect.EnsureVisible();
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Activity flows both ways: the title strip's activity is written to the model, and the
		/// model's ActiveChanged writes it back through UpdateDisplay.
		/// </summary>
		private void TitleStripControl_ActiveChanged(object sender, EventArgs e)
		{
			this.PaneModel.Active = _TitleStripControl.Active;
		}

		
		private void TitleStripControl_Maximized(object sender, EventArgs e)
		{
			this.PaneModel.WindowState = FormWindowState.Maximized;
		}


		private void TitleStripControl_Restored(object sender, EventArgs e)
		{
			this.PaneModel.WindowState = FormWindowState.Normal;
		}


		private void TitleStripControl_CloseButtonClick(object sender, EventArgs e)
		{
			OnCloseButtonClick(e);
		}


		/// <summary>
		/// Drops the active view's context menu just below the arrow button, in title-strip
		/// coordinates, and then raises DownArrowButtonClick whether or not a menu was shown.
		/// </summary>
		private void TitleStripControl_DownArrowButtonClick(object sender, EventArgs e)
		{
			TitleStripControl titleStripControl = sender as TitleStripControl;
			ViewControl viewControl = ActiveViewControl;

			if (titleStripControl != null && viewControl != null)
			{
				ContextMenu contextMenu = viewControl.ContextMenu;
				ButtonControl downArrowButton = titleStripControl.DownArrowButton;

				if (contextMenu != null && downArrowButton != null)
				{
					Point location = new Point();
					location.X = downArrowButton.Location.X;
					location.Y = downArrowButton.Location.Y + downArrowButton.Size.Height;
					contextMenu.Show(titleStripControl, location);
				}
			}

			OnDownArrowButtonClick(e);
		}


		/// <summary>
		/// The previous tab's index is re-read from the item rather than cached, because removals
		/// shift indexes. It feeds the reselection rule in
		/// TabListStripControl_Items_ListStripItemRemoving. When the strip ends up empty, the
		/// active view and the history are both cleared.
		/// </summary>
		private void TabListStripControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_TabListStripControl.SelectedItems.Count > 0)
			{
				if (_PreviousSelectedTabItem != null)
				{
					_PreviousSelectedTabIndex = _PreviousSelectedTabItem.Index;
				}

				ListStripItem tabItem = _TabListStripControl.SelectedItems[0];
				ViewModel viewModel = _TabViewModelMap[tabItem] as ViewModel;
				PaneModel.ActiveView = viewModel;

				_PreviousSelectedTabItem = tabItem;
			}
			else if (_TabListStripControl.Items.Count == 0)
			{
				// When this pane control is the only child stack and it becomes empty...
				PaneModel.ActiveView = null;

				_PreviousSelectedTabItem = null;
				_PreviousSelectedTabIndex = -1;
			}
		}


		/// <summary>
		/// When the selected tab is removed, the new selection is the previously selected tab if it
		/// is another valid index, else the tab to its left, else the one to its right. For
		/// example, removing the selected first tab with no usable history selects index 1.
		/// </summary>
		private void TabListStripControl_Items_ListStripItemRemoving(object sender, ListStripControl.ListStripItemEventArgs e)
		{
			// Make sure an item is selected after "Remove" if one was before it
			ListStripItem removedItem = e.Item;

			if (removedItem.Selected)
			{
				int removedIndex = removedItem.Index;
				int nextSelectionIndex = -1;

				if (_PreviousSelectedTabIndex != removedIndex && _PreviousSelectedTabIndex >= 0 && _PreviousSelectedTabIndex < _TabListStripControl.Items.Count)
				{
					// Previously selected item still exists
					nextSelectionIndex = _PreviousSelectedTabIndex;
				}
				else if (removedIndex > 0)
				{
					// Select tab before old removed tab
					nextSelectionIndex = removedIndex - 1;
				}
				else if (removedIndex < _TabListStripControl.Items.Count - 1)
				{
					// Select tab after old removed tab
					nextSelectionIndex = removedIndex + 1;
				}

				// Select some tab when isn't been selected...
				if (nextSelectionIndex >= 0 && nextSelectionIndex < _TabListStripControl.Items.Count)
				{
					_TabListStripControl.Items[nextSelectionIndex].Selected = true;
				}
			}
		}
		
		
		/// <summary>
		/// Pressing a tab activates the pane before listeners see the mouse-down.
		/// </summary>
		private void TabListStripControl_ItemMouseDown(object sender, MouseEventArgs e)
		{
			this.PaneModel.Active = true;

			OnTabMouseDown(e);
		}


		private void TabListStripControl_ItemMouseUp(object sender, MouseEventArgs e)
		{
			OnTabMouseUp(e);
		}


		/// <summary>
		/// Keeps the selected tab's bold font derived from the strip's current font.
		/// </summary>
		private void TabListStripControl_FontChanged(object sender, EventArgs e)
		{
			_TabListStripControl.SelectedItemFont = new Font(_TabListStripControl.Font, FontStyle.Bold);
		}


		private void PaneModel_VisibleChanged(object sender, EventArgs e)
		{
			UpdateVisibleState();
			UpdateDisplay();
		}


		/// <summary>
		/// Minimizing changes visibility through GetPreferredVisibleState, so a window-state change
		/// needs the same refresh as a visibility change.
		/// </summary>
		private void PaneModel_WindowStateChanged(object sender, EventArgs e)
		{
			UpdateVisibleState();
			UpdateDisplay();
		}


		/// <summary>
		/// Focus is moved into the active view only when the pane does not already hold it, so
		/// activation caused by clicking or focusing inside a view leaves that focus where it is.
		/// </summary>
		private void PaneModel_ActiveChanged(object sender, EventArgs e)
		{
			UpdateDisplay();
			if (PaneModel.Active)
			{
				bool hasFocus = ContainsFocus;
				if(!hasFocus)
				{
					FocusActiveViewControl();
				}
			}
		}


		/// <summary>
		/// A null active view skips activation but still runs UpdateTitle, which clears the title
		/// strip.
		/// </summary>
		private void PaneModel_ActiveViewChanged(object sender, EventArgs e)
		{
			ViewModel activeViewModel = this.PaneModel.ActiveView;
			if (activeViewModel != null)
			{
				ActivateViewControl(activeViewModel);
			}
			UpdateTitle();
		}


		private void ViewModel_TitleChanged(object sender, EventArgs e)
		{
			UpdateViewTitle(sender as ViewModel);
		}


		private void ViewModel_TitleImageChanged(object sender, EventArgs e)
		{
			UpdateViewTitle(sender as ViewModel);
		}


		private void ViewModel_ModifiedChanged(object sender, EventArgs e)
		{
			UpdateViewTitle(sender as ViewModel);
		}


		private void ViewModel_ReadOnlyChanged(object sender, EventArgs e)
		{
			UpdateViewTitle(sender as ViewModel);
		}


		private void Views_ViewModelInserted(object sender, ViewModelEventArgs e)
		{
			ViewModel viewModel = e.ViewModel;
			ViewModelAdded(viewModel);
		}


		private void Views_ViewModelRemoved(object sender, ViewModelEventArgs e)
		{
			ViewModel viewModel = e.ViewModel;
			ViewModelRemoved(viewModel);
		}


		/// <summary>
		/// Each view is torn down through ViewModelRemoved before the collection clears, so tabs,
		/// pages and built controls are released as they would be for individual removals.
		/// </summary>
		private void Views_ViewModelsClearing(object sender, EventArgs e)
		{
			SuspendLayout();

			foreach (ViewModel viewModel in PaneModel.Views)
			{
				ViewModelRemoved(viewModel);
			}

			ResumeLayout();
		}


		/// <summary>
		/// Attached to every installed view control, so focus entering any view activates its pane.
		/// </summary>
		private void ViewControl_Enter(object sender, EventArgs e)
		{
			PaneModel.Active = true;
		}


		/// <summary>
		/// Pressing the title activates the pane before listeners see the mouse-down.
		/// </summary>
		private void TitleStripControl_MouseDown(object sender, MouseEventArgs e)
		{
			this.PaneModel.Active = true;

			OnTitleMouseDown(e);
		}


		private void TitleStripControl_MouseUp(object sender, MouseEventArgs e)
		{
			OnTitleMouseUp(e);
		}

		#endregion
	}
}
