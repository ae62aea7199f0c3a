/*
 * A ListBox that can be told to ignore clicks. While IgnoreClick is true, WndProc drops the
 * left-button-down message before the base control sees it. All other messages pass through
 * unchanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
/// <summary>
///カーソル制御に対応したリストボックス
///特定条件でカーソルを移動できないリストボックス
/// </summary>
/// 
namespace iTuxxxListConverter
{
	public class UserListBox : ListBox
	{

		// WinAPIのメッセージ
		const int WM_LBUTTONDOWN = 0x0201; // 左ボタンの押下

		//クリックを無視する
		public bool IgnoreClick{get;set;}

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public UserListBox()
		{
			this.InitializeComponent();
			this.IgnoreClick = false;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
		}

		/// <summary>
		/// コンポーネントが処理するOS発行の独自メッセージ
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// WM_LBUTTONDOWNなら、クリックを無視する
			if ((m.Msg == UserListBox.WM_LBUTTONDOWN) && (this.IgnoreClick == true))
			{
				// Returning without calling base.WndProc discards the message entirely.
				return;
			}

			// ほかのイベントは、通常通り処理する。
			base.WndProc(ref m);
		}

	}
    
}
