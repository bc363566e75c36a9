/*
 * Works out where and how large a drop-down should be relative to an owner control. It drives the
 * show and hide sequence through the ISupportedDropDown callbacks of the window it was created
 * for. ShowDropDown checks for cancellation, records the owner, sizes and positions the window,
 * shows it, and then repeats the size and position pass. HideDropDown clears the owner only after
 * the after-hide callback. The width follows the owner when centered, and otherwise the content's
 * preferred width plus the side borders.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Cytera.Mesa.Gui.Controls
{
	/// <summary>
	/// ドロップダウンをサポートするためのヘルパクラス
	/// </summary>
	public class DropDownSupport
	{

		/// <summary>
		/// ドロップダウンコントロール
		/// </summary>
		private DropDownSupport.ISupportedDropDown _SupportedDropDown;

		/// <summary>
		/// 親コントロール
		/// </summary>
		private Control _OwnerControl;

		/// <summary>
		/// ドロップダウンコンテンツ
		/// </summary>
		private Control _Content;

		/// <summary>
		/// アライメント
		/// </summary>
		private HorizontalAlignment _Alignment;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="supportedDropDown">ドロップダウンフォーム</param>
		public DropDownSupport(DropDownSupport.ISupportedDropDown supportedDropDown)
		{
			_SupportedDropDown = supportedDropDown;
			// Center by default, which makes the drop-down as wide as its owner.
			this.Alignment = HorizontalAlignment.Center;
		}


		// ////////////////////////////////////////////////////////////////

		/// <summary>
		/// ドロップダウンフォーム
		/// </summary>
		public virtual DropDownSupport.ISupportedDropDown SupportedDropDown
		{
			get
			{ 
				return _SupportedDropDown; 
			}
		}

		/// <summary>
		/// ドロップダウンコンテンツコントロール
		/// </summary>
		public virtual Control Content
		{
			get
			{ 
				return _Content; 
			}
			set
			{
				// 前回のコンテンツを削除
				if (_Content != null)
				{
					// The old content is removed from the window and disposed.
					this.SupportedDropDown.Controls.Remove(_Content);
					_Content.Dispose();
				}

				// コンテンツを登録
				_Content = value;
				if (_Content != null)
				{
					_Content.Dock = DockStyle.Fill;
					this.SupportedDropDown.Controls.Add(_Content);
				}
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
				return _Alignment; 
			}
			set
			{
				_Alignment = value;
			}
		}

		/// <summary>
		/// 親コントロール
		/// </summary>
		public Control OwnerControl
		{
			get
			{
				return _OwnerControl; 
			}
		}

		/// <summary>
		/// コンテンツ要求サイズ
		/// ボーダーサイズ含む
		/// </summary>
		protected virtual Size ContentPreferredSize
		{
			// The starting point is the content's current size, which the drop-down window may
			// adjust through GetContentPreferredSize.
			get
			{
				// コンテンツ要求サイズ
				Size result = this.Content.Size;

				// コンテンツサイズ変更通知
				result = this.SupportedDropDown.GetContentPreferredSize(result);

				return result;
			}
		}


		/// <summary>
		/// ドロップダウン表示
		/// </summary>
		/// <param name="ownerControl">親コントロール</param>
		/// <returns>ドロップダウンを表示したか</returns>
		public bool ShowDropDown(Control ownerControl)
		{
			// Nothing opens without content and an owner, and no event is raised in that case.
			if (this.Content == null || ownerControl == null)
			{
				return false;
			}

			// 表示前イベント
			CancelEventArgs e = new CancelEventArgs();
			this.SupportedDropDown.OnBeforeShowDropDown(e);
			if (e.Cancel)
			{
				return false;
			}

			// The owner must be recorded before UpdateLocation, which reads OwnerControl rather
			// than its argument.
			_OwnerControl = ownerControl;
			this.UpdateSize(ownerControl);
			this.UpdateLocation(ownerControl);
			// Size and position are applied again after the window is shown, so values measured
			// from the shown window, such as the border height used by UpdateSizeHook, take
			// effect.
			this.SupportedDropDown.ShowDropDownHook(ownerControl);

			// 表示フック後に再計算
			this.UpdateSize(ownerControl);
			this.UpdateLocation(ownerControl);

			// 表示後イベント
			this.SupportedDropDown.OnAfterShowDropDown(EventArgs.Empty);

			return true;
		}


		/// <summary>
		/// ドロップダウン非表示
		/// </summary>
		/// <returns>ドロップダウンを非表示にしたか</returns>
		public bool HideDropDown()
		{
			// 非表示前イベント
			CancelEventArgs e = new CancelEventArgs();
			this.SupportedDropDown.OnBeforeHideDropDown(e);
			if (e.Cancel)
			{
				return false;
			}

			this.SupportedDropDown.HideDropDownHook();

			// 非表示後イベント
			this.SupportedDropDown.OnAfterHideDropDown(EventArgs.Empty);

			// Cleared after OnAfterHideDropDown, so after-hide handlers can still read
			// OwnerControl.
			_OwnerControl = null;
			return true;
		}


		/// <summary>
		/// 表示サイズを更新
		/// </summary>
		public virtual void UpdateSize(Control ownerControl)
		{
			if (this.Content == null || ownerControl == null)
			{
				return;
			}

			// 表示幅
			Size preferredSize = this.ContentPreferredSize;

			// ボーダーサイズ
			Border border = this.SupportedDropDown.Border;

			// アライメント
			int width = ownerControl.Width;
			// For example, owner width 120, preferred size 200x150 and a border of 1 on every
			// side: Center gives 120x152, while Left or Right gives 202x152.
			if (this.Alignment != HorizontalAlignment.Center)
			{
				width = preferredSize.Width;
				width += border.Left + border.Right;
			}

			// 表示高さ
			int height = preferredSize.Height;
			height += border.Top + border.Bottom;

			// サイズ決定
			this.SupportedDropDown.UpdateSizeHook(new Size(width, height));
		}


		/// <summary>
		/// 表示位置を更新
		/// </summary>
		public virtual void UpdateLocation(Control ownerControl)
		{
			if (ownerControl == null)
			{
				return;
			}

			// 表示位置
			Point screenLocattion = this.OwnerControl.Parent.PointToScreen(this.OwnerControl.Location);
			int x = screenLocattion.X;
			int y = screenLocattion.Y + this.OwnerControl.Height; // コントロール直下

			Border border = this.SupportedDropDown.Border;

			// アライメント
			if (this.Alignment == HorizontalAlignment.Right)
			{
				// Lines up the right edges. With an owner 120 wide and a drop-down 202 wide, x
				// moves left by 82.
				x += this.OwnerControl.Width - this.SupportedDropDown.Size.Width;
			}

			// 微調整
			y -= border.Top; // コンテンツの純粋な領域を入れてきれいに並べる

			// 位置決定
			this.SupportedDropDown.UpdateLocationHook(new Point(x, y));
		}


		/// <summary>
		/// ドロップダウンフォームインターフェース
		/// new時にキャストするため、親クラスが依存しているメンバをここに移してサポートが必要
		/// </summary>
		public interface ISupportedDropDown
		{
			// コントロール
			Control.ControlCollection Controls
			{ 
				// These members expose what DropDownSupport reads and calls on the window, so it
				// can work with any implementer and not only DropDownForm.
				get; 
			}

			// コントロールサイズ
			Size Size
			{
				get;
			}

			// ボーダーサイズ
			Border Border
			{ 
				get;
			}

			// フックポイント
			void ShowDropDownHook(Control ownerControl);
			void HideDropDownHook();
			void UpdateSizeHook(Size size);
			void UpdateLocationHook(Point location);
			Size GetContentPreferredSize(Size size);
			void OnBeforeShowDropDown(CancelEventArgs e);
			void OnAfterShowDropDown(EventArgs e);
			void OnBeforeHideDropDown(CancelEventArgs e);
			void OnAfterHideDropDown(EventArgs e);
		}
	}
}
