/*
 * Binds one arbitrary data object to a ListView row and rebuilds the row's text, subitem texts and
 * image from the display strategies of the owning DataListView's column headers. Setting Data or
 * IsCut first calls RefreshDisplay and then raises the matching event, so handlers see the row
 * already redrawn. RefreshDisplay makes SubItems match the column count. Column 0 then sets Text
 * and the image, and each later column sets the text of its own subitem. Image reads back the
 * picture now shown, from whichever image list the current view uses. Dispose runs the overridable
 * cleanup hooks at most once and raises Disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls.DataListView
{
	/// <summary>
	/// DataListView用リストビューアイテム
	/// </summary>
	public class DataListViewItem : ListViewItem, IDataDisplayItem, IDataReference, IDisposeNotifier, IDisposable
	{

		/// <summary>
		/// バインドデータ
		/// </summary>
		private object _Data;

		/// <summary>
		/// 破棄フラグ
		/// </summary>
		private bool _IsDisposed;

		/// <summary>
		/// カット状態
		/// </summary>
		private bool _IsCut;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DataListViewItem(object data) : base()
		{
			// Goes through the Data setter, so a non-null value raises DataChanged. At this point
			// the item is in no list, so the refresh inside OnDataChanged finds no DataListView
			// and returns at once.
			this.Data = data;
		}


		/// <summary>
		/// 所属するDataListVew
		/// </summary>
		public virtual Cytera.Mesa.Gui.Controls.DataListView.DataListView DataListView
		{
			get
			{
				// Null when the item is not in a list or the list is a plain ListView.
				DataListView result = this.ListView as DataListView;
				return result;
			}
		}

		/// <summary>
		/// バインドされたオブジェクト
		/// </summary>
		public object Data
		{
			get
			{
				return _Data; 
			}
			set
			{
				// Only null-to-null is skipped. Assigning the same non-null object again still
				// refreshes the row and raises DataChanged.
				if (!(_Data == null && value == null))
				{
					object oldValue = _Data;
					_Data = value;

					// イベント通知
					this.OnDataChanged(new DataChangedEventArgs(oldValue, _Data));
				}
			}
		}

		/// <summary>
		/// 破棄済み
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return _IsDisposed; 
			}
		}

		/// <summary>
		/// 画像
		/// </summary>
		public Image Image
		{
			get
			{
				// 所属するリストビュー
				ListView lv = this.ListView;
				if (lv == null)
				{
					return null;
				}

				// イメージリストを取得
				ImageList imageList = null;
				// Details, SmallIcon and List use the small list, and LargeIcon and Tile use the
				// large one. Any other view leaves imageList null, so no image is returned.
				switch (lv.View)
				{
					case View.Details: // リスト表示
					case View.SmallIcon: // 小アイコン
					case View.List: // 一覧
						imageList = lv.SmallImageList;
						break;
					case View.LargeIcon: // 大アイコン
					case View.Tile: // タイル
						imageList = lv.LargeImageList;
						break;
				}
				if (imageList == null)
				{
					return null;
				}

				// イメージを取得
				int imageIndex = this.ImageIndex;
				string imageKey = this.ImageKey;
				// A key found in the list wins over the index. The index is used only when it
				// falls within the list, so an index of -1 or past the end returns null.
				if (!string.IsNullOrEmpty(imageKey) && imageList.Images.ContainsKey(imageKey))
				{
					return imageList.Images[imageKey];
				}
				else if (imageIndex >= 0 && imageIndex < imageList.Images.Count)
				{
					return imageList.Images[imageIndex];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// アイテムが切り取られた状態かどうか
		/// </summary>
		public bool IsCut
		{
			get
			{
				return _IsCut; 
			}
			set
			{
				// Setting the same value again neither redraws nor raises IsCutChanged.
				if (_IsCut != value)
				{
					_IsCut = value;
					// 表示更新
					this.RefreshDisplay();

					// イベント通知
					this.OnIsCutChanged(EventArgs.Empty);
				}
			}
		}


		// ////////////////////////////////////////////////////////////////

		/// <summary>
		/// データ変更時
		/// </summary>
		public event DataChangedEventHandler DataChanged; 

		/// <summary>
		/// 破棄された後に発生
		/// </summary>
		public event EventHandler Disposed; 

		/// <summary>
		/// 切り取り状態変更時
		/// </summary>
		public event EventHandler IsCutChanged; 


		// ////////////////////////////////////////////////////////////////

		/// <summary>
		/// リストビューアイテムの表示を更新
		/// </summary>
		public virtual void RefreshDisplay()
		{
			RefreshDisplay(this.DataListView);
		}

		/// <summary>
		/// リストビューアイテムの表示を更新
		/// </summary>
		/// <param name="dataListView">対象ビュー</param>
		public virtual void RefreshDisplay(DataListView dataListView)
		{
			if (dataListView == null)
			{
				return;
			}

			ListView.ColumnHeaderCollection columns = dataListView.Columns;

			// When the counts differ, the subitems are rebuilt with one empty subitem for each
			// column after the first, so RefreshDisplaySubColumn can index SubItems by column
			// index. The texts are refilled by the loop below.
			if (columns.Count != this.SubItems.Count)
			{
				this.SubItems.Clear();

				for (int index = 1; index < columns.Count; index++)
				{
					this.SubItems.Add(new ListViewItem.ListViewSubItem());
				}
			}

			// メインカラム
			if (columns.Count > 0)
			{
				// Column 0 drives the item's own Text and image. Later columns only drive subitem
				// text.
				this.RefreshDisplayMainColumn(dataListView, columns[0] as DataListViewColumnHeader, 0);
			}

			// サブカラム
			for (int index = 1; index < columns.Count; index++)
			{
				this.RefreshDisplaySubColumn(dataListView, columns[index] as DataListViewColumnHeader, index);
			}
		}

		/// <summary>
		/// 文字列に変換
		/// </summary>
		public override string ToString()
		{
			// For example "DataListViewItem: {abc}" when Data prints as abc, and
			// "DataListViewItem: {}" when Data is null.
			return this.GetType().Name + ": {" + this.Data + "}";
		}


		/// <summary>
		/// リストビューアイテムの表示を更新
		/// </summary>
		protected virtual void RefreshDisplayMainColumn(DataListView dataListView, DataListViewColumnHeader mainColumnHeader, int columnIndex)
		{
			// A column header without a strategy leaves the text and image as they are.
			IDataDisplayStrategy displayStrategy = mainColumnHeader.DataDisplayStrategy;
			if (displayStrategy == null)
			{
				return;
			}

			// テキスト更新
			string newText = displayStrategy.GetText(this);
			if (!this.Text.Equals(newText))
			{
				this.Text = newText;
			}

			// イメージ更新
			string imageKey = displayStrategy.GetImageKey(this);
			int imageIndex = displayStrategy.GetImageIndex(this);
			// A non-empty key makes sure the list has an image for it. A SmallImageList is created
			// if the view has none. GetImage is asked only when the key is missing, so each key is
			// filled at most once per list, and a null image adds nothing.
			if (!string.IsNullOrEmpty(imageKey))
			{
				ImageList imageList = dataListView.SmallImageList;
				if (imageList == null)
				{
					imageList = new ImageList();
					dataListView.SmallImageList = imageList;
				}

				if (!imageList.Images.ContainsKey(imageKey))
				{
					Image image = displayStrategy.GetImage(this);
					if (image != null)
					{
						imageList.Images.Add(imageKey, image);
					}
				}
			}
			else
			{
				// A null key becomes empty, so it compares equal to an item that has no key.
				imageKey = "";
			}

			if (this.ImageIndex != imageIndex)
			{
				this.ImageIndex = imageIndex;
			}

			if (this.ImageKey != imageKey)
			{
				this.ImageKey = imageKey;
			}

			// カットされている場合はカット用の画像に入れ替える
			if (this.IsCut && imageIndex >= 0)
			{
				// Replaces the key with the index followed by "cut", e.g. index 3 gives "3cut".
				// Nothing here adds an image under that key.
				this.ImageKey = imageIndex + "cut";
			}
		}

		/// <summary>
		/// リストビューアイテムの表示を更新
		/// </summary>
		protected virtual void RefreshDisplaySubColumn(DataListView dataListView, DataListViewColumnHeader subColumnHeader, int columnIndex)
		{
			IDataDisplayStrategy displayStrategy = subColumnHeader.DataDisplayStrategy;
			if (displayStrategy == null)
			{
				return;
			}

			// テキスト更新
			string newText = displayStrategy.GetText(this);
			// Relies on RefreshDisplay having sized SubItems to the column count.
			ListViewItem.ListViewSubItem subItem = this.SubItems[columnIndex];
			if (!subItem.Text.Equals(newText))
			{
				subItem.Text = newText;
			}
		}


		// ////////////////////////////////////////////////////////////////

		#region IDisposable メンバ

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{ 
			// マネージド/アンマネージドリソースを開放する
			this.Dispose(true);
			// ファイナライザによる呼出が不要なことをJITに知らせる
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Dispose
		/// </summary>
		protected void Dispose(bool disposing)
		{
			// The body runs only on the first call. The Disposed event is raised only when
			// disposing is true, not from a finalizer path.
			if (!this.IsDisposed)
			{ 
				if (disposing)
				{
					// マネージドリソースを開放
					this.DisposeManagedResources();

					// 破棄済みイベントを発行
					this.OnDisposed(EventArgs.Empty);
				} 

				// アンマネージドリソースを開放
				this.DisposeUnmanagedResources();
			}

			// フラグを完了済みにしておく
			_IsDisposed = true;
		}

		/// <summary>
		/// マネージドリソースを開放する処理
		/// </summary>
		protected virtual void DisposeManagedResources()
		{
		}

		/// <summary>
		/// アンマネージドリソースを開放する処理
		/// </summary>
		protected virtual void DisposeUnmanagedResources()
		{
		}


		/// <summary>
		/// データ変更時やリストビューのカラム構成変更時に呼び出されます
		/// </summary>
		protected virtual void OnDataChanged(DataChangedEventArgs e)
		{
			// Runs before the handlers, so DataChanged handlers see the refreshed row.
			this.RefreshDisplay();

			// イベント通知
			if (this.DataChanged != null)
			{
				this.DataChanged(this, e);
			}
		}

		/// <summary>
		/// 破棄された後に発生
		/// </summary>
		protected virtual void OnDisposed(EventArgs e)
		{
			// イベント通知
			if (this.Disposed != null)
			{
				this.Disposed(this, e);
			}
		}

		/// <summary>
		/// 切り取り状態変更時
		/// </summary>
		protected virtual void OnIsCutChanged(EventArgs e)
		{
			// イベント通知
			if (this.IsCutChanged != null)
			{
				this.IsCutChanged(this, e);
			}
		}


		// ////////////////////////////////////////////////////////////////

		#region IDataDisplayItem メンバ

		string IDataDisplayItem.Text
		{
			// Exposes the row text (column 0) to display strategies through the interface.
			get { return this.Text; }
		}

		#endregion

	}
}
