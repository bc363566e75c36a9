/*
 * A sizable tool-window form that pops up beneath an owner control as a drop-down and holds one
 * Content control. Showing, hiding, sizing and positioning are handed to a DropDownSupport
 * instance. That instance calls back through this form's explicit ISupportedDropDown members to
 * change visibility, size and location and to raise the Before/After events. The form hides itself
 * when it loses activation. It turns Escape, Enter and Tab into events, and it disposes its
 * Content when disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// ドロップダウンフォームクラス
	/// </summary>
	public class DropDownForm : BorderedForm, IDropDown, DropDownSupport.ISupportedDropDown
	{

		/// <summary>
		/// ドロップダウンサポートクラス
		/// </summary>
		private DropDownSupport _DropDownSupport;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DropDownForm()
		{
			//サスペンド
			this.SuspendLayout();
			
			// インスタンス生成
			_DropDownSupport = new DropDownSupport(this);

			// キー
			this.KeyPreview = true;

			// ウィンドウ
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

			// スタイル
			this.ForeColor = SystemColors.WindowText;
			// Without a maximize box, minimize box, control box or taskbar entry, and set to
			// TopMost with a manual start position, the form can only be placed and shown by the
			// drop-down logic.
			this.BackColor = SystemColors.Window;

			// サイズ
			this.ClientSize = new Size(198, 170);

			// MDIアプリケーションの親が前面にしか配置できない問題への回避策
			// 排他的アプリケーションならば、最大化ボタンはいらないはず
			this.MaximizeBox = false;

			// アプリケーションによっては最小化ボタンも必要なさそうだ
			this.MinimizeBox = false;

			// もれなく、コントロールボックスもいらないだろ
			this.ControlBox = false;

			// 当然タスクバーにも表示されない
			this.ShowInTaskbar = false;

			// マニュアル指定
			this.StartPosition = FormStartPosition.Manual;

			// 必ず前面に表示
			this.TopMost = true;

			//リジューム
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 親コントロール
		/// </summary>
		public virtual Control OwnerControl
		{ 
			get
			{ 
				// Set only while the drop-down is shown. HideDropDown resets it to null.
				return _DropDownSupport.OwnerControl; 
			}
		}

		/// <summary>
		/// ドロップダウンコンテンツコントロール
		/// </summary>
		public virtual Control Content
		{ 
			get
			{ 
				return _DropDownSupport.Content; 
			}
			set
			{
				// The support class docks the new content to fill this form and disposes any
				// previous content.
				_DropDownSupport.Content = value;
			}
		}

		/// <summary>
		/// アライメント属性
		/// デフォルト値は中央寄せ
		/// </summary>
		public virtual HorizontalAlignment Alignment
		{
			get
			{ 
				return _DropDownSupport.Alignment; 
			}
			set
			{
				_DropDownSupport.Alignment = value;
			}
		}


		// ////////////////////////////////////////////////////////////////

		/// <summary>
		/// ドロップダウンコンテンツサイズ取得
		/// </summary>
		public event SizeEventHandler ContentPreferredSizeCallback;

		/// <summary>
		/// ドロップダウン表示前
		/// </summary>
		public event CancelEventHandler BeforeShowDropDown;

		/// <summary>
		/// ドロップダウン表示後
		/// </summary>
		public event EventHandler AfterShowDropDown; 

		/// <summary>
		/// ドロップダウン非表示前
		/// </summary>
		public event CancelEventHandler BeforeHideDropDown;

		/// <summary>
		/// ドロップダウン非表示後
		/// </summary>
		public event EventHandler AfterHideDropDown;

		/// <summary>
		/// エスケープキー押下時
		/// </summary>
		public event EventHandler EscapeKeyDown;

		/// <summary>
		/// エンターキー押下時
		/// </summary>
		public event EventHandler EnterKeyDown;

		/// <summary>
		/// タブキー押下時
		/// </summary>
		public event EventHandler TabKeyDown;


		// ////////////////////////////////////////////////////////////////

		/// <summary>
		/// ドロップダウン表示
		/// </summary>
		/// <param name="ownerControl">親コントロール</param>
		/// <returns>ドロップダウンを表示したか</returns>
		public virtual bool ShowDropDown(Control ownerControl)
		{
			// フォント指定
			this.Font = ownerControl.Font;

			// ドロップダウンサポートに委譲
			bool result = _DropDownSupport.ShowDropDown(ownerControl);
			
			// Focus goes to the content only when the drop-down actually opened. It is skipped
			// when the content or owner is null or a BeforeShowDropDown handler cancelled.
			if (result)
			{
				// コンテンツにフォーカスを設定
				this.Content.Focus();
			}

			return result;
		}


		/// <summary>
		/// ドロップダウン非表示
		/// </summary>
		/// <returns>ドロップダウンを非表示にしたか</returns>
		public virtual bool HideDropDown()
		{
			// ドロップダウンサポートに委譲
			return _DropDownSupport.HideDropDown();
		}


		/// <summary>
		/// 表示サイズを更新
		/// </summary>
		public virtual void UpdateSize(Control ownerControl)
		{
			// ドロップダウンサポートに委譲
			_DropDownSupport.UpdateSize(ownerControl);
		}


		/// <summary>
		/// 表示位置を更新
		/// </summary>
		public virtual void UpdateLocation(Control ownerControl)
		{
			// ドロップダウンサポートに委譲
			_DropDownSupport.UpdateLocation(ownerControl);
		}

		/// <summary>
		/// 表示している親かどうか
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public bool IsVisibleOwner(Control control)
		{
			// True only while the form is visible and dropped from the given control. A null
			// control is never the owner.
			if (this.Visible)
			{
				if (control != null && OwnerControl == control)
				{
					return true;
				}
			}
			return false;
		}



		#region ドロップダウンフォームインターフェース DropDownSupport.ISupportedDropDown の実装

		/// <summary>
		/// DropDownSupport calls this between its two size and position passes.
		/// </summary>
		void DropDownSupport.ISupportedDropDown.ShowDropDownHook(Control ownerControl)
		{
			// 表示
			this.Visible = true;
		}

		void DropDownSupport.ISupportedDropDown.HideDropDownHook()
		{
			// 非表示
			this.Visible = false;
		}

		void DropDownSupport.ISupportedDropDown.UpdateSizeHook(Size size)
		{
			// ウィンドウの上下ボーダーが表示を潰さないように対応
			int borderHeight = this.Height - this.ClientSize.Height;
			// The border height is the gap between the outer Height and ClientSize.Height. For
			// example, Height 200 and client height 180 give 20, so a requested height of 100
			// becomes 120 and the client area keeps the full 100.
			if (borderHeight > 0)
			{
				size.Height += borderHeight; // 削る形になるので足す
			}

			// サイズ
			this.Size = size;

			// 最小サイズ
			this.MinimumSize = new Size(size.Width, 50);
		}

		void DropDownSupport.ISupportedDropDown.UpdateLocationHook(Point location)
		{
			// 位置
			this.Location = location;
		}

		Size DropDownSupport.ISupportedDropDown.GetContentPreferredSize(Size size)
		{
			// Starts from the content's current size. ContentPreferredSizeCallback handlers may
			// replace e.Size, and whatever they leave is returned.
			SizeEventArgs e = new SizeEventArgs(size);

			// コンテンツの要求サイズ
			this.OnGetContentPreferredSize(e);

			return e.Size;
		}

		void DropDownSupport.ISupportedDropDown.OnBeforeShowDropDown(CancelEventArgs e)
		{
			// 表示前
			if (this.BeforeShowDropDown != null)
			{
				this.BeforeShowDropDown(this, e);
			}
		}

		void DropDownSupport.ISupportedDropDown.OnAfterShowDropDown(EventArgs e)
		{
			// 表示後
			if (this.AfterShowDropDown != null)
			{
				this.AfterShowDropDown(this, e);
			}
		}

		void DropDownSupport.ISupportedDropDown.OnBeforeHideDropDown(CancelEventArgs e)
		{
			// 非表示前
			if (this.BeforeHideDropDown != null)
			{
				this.BeforeHideDropDown(this, e);
			}
		}

		void DropDownSupport.ISupportedDropDown.OnAfterHideDropDown(EventArgs e)
		{
			// 非表示後
			if (this.AfterHideDropDown != null)
			{
				this.AfterHideDropDown(this, e);
			}
		}

		#endregion


		/// <summary>
		/// ドロップダウンコンテンツサイズ取得コールバック
		/// </summary>
		protected virtual void OnGetContentPreferredSize(SizeEventArgs e)
		{
			// コンテンツの要求サイズ
			if (this.ContentPreferredSizeCallback != null)
			{
				this.ContentPreferredSizeCallback(this, e);
			}
		}

		/// <summary>
		/// フォーカス喪失通知
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			// 非表示
			this.HideDropDown();

			// Any lost activation hides the drop-down, for example a click elsewhere. A
			// BeforeHideDropDown handler can still cancel the hide.
			base.OnDeactivate (e);
		}


		/// <summary>
		/// コマンドキーが押下された
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			Cytera.Mesa.Gui.Util.Win32.WM message = (Cytera.Mesa.Gui.Util.Win32.WM) msg.Msg;
			// Only the key-down message is examined here.
			if (message == Cytera.Mesa.Gui.Util.Win32.WM.WM_KEYFIRST)
			{
				if (keyData == Keys.Escape)
				{ 
					// Escape and Enter are consumed, so returning true keeps them from reaching
					// the content or default handling.
					this.OnEscapeKeyDown(EventArgs.Empty);

					// 結果
					return true;
				} 
				else if (keyData == Keys.Enter)
				{ 
					this.OnEnterKeyDown(EventArgs.Empty);

					// 結果
					return true;
				} 
				else if (keyData == Keys.Tab)
				{ 
					// Tab raises the event but is not consumed, so normal Tab processing still
					// follows.
					this.OnTabKeyDown(EventArgs.Empty);
				} 
			}
			
			// Return default value
			return base.ProcessCmdKey(ref msg, keyData);
		}


		/// <summary>
		/// エスケープキー押下時
		/// </summary>
		protected virtual void OnEscapeKeyDown(EventArgs e)
		{
			// エスケープキー押下時
			if (this.EscapeKeyDown != null)
			{
				this.EscapeKeyDown(this, e);
			}
		}

		/// <summary>
		/// エンターキー押下時
		/// </summary>
		protected virtual void OnEnterKeyDown(EventArgs e)
		{
			// エンターキー押下時
			if (this.EnterKeyDown != null)
			{
				this.EnterKeyDown(this, e);
			}
		}

		/// <summary>
		/// タブーキー押下時
		/// </summary>
		protected virtual void OnTabKeyDown(EventArgs e)
		{
			// タブーキー押下時
			if (this.TabKeyDown != null)
			{
				this.TabKeyDown(this, e);
			}
		}


		/// <summary>
		/// 破棄
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The content is disposed only on an explicit dispose, and only once.
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// コンテンツ
					if (this.Content != null)
					{
						this.Content.Dispose();
						this.Content = null;
					}
				}
			}

			base.Dispose(disposing);
		}


		#region IDropDown メンバ

		bool IDropDown.Visible
		{
			get { return this.Visible; }
		}

		/// <summary>
		/// Forwards to the form's own VisibleChanged event, so interface subscribers hear the show
		/// and hide done by the hooks.
		/// </summary>
		event EventHandler IDropDown.VisibleChanged
		{
			add { this.VisibleChanged += value; }
			remove { this.VisibleChanged -= value; }
		}

		#endregion

		#region ISupportedDropDown メンバ

		Control.ControlCollection DropDownSupport.ISupportedDropDown.Controls
		{
			get { return this.Controls; }
		}

		Size DropDownSupport.ISupportedDropDown.Size
		{
			get { return this.Size; }
		}

		#endregion
	}
}
