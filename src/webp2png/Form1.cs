/*
 * Converts image files dropped onto the window into JPEG and/or PNG files beside the originals,
 * using ImageMagick. The constructor hooks the load and drag handlers, and the load handler turns
 * on dropping. The drop handler then passes each dropped path in turn to the converter. The
 * converter reads the check boxes and the quality spinner at the moment of each conversion, so
 * changing them between drops affects only later files. Optional steps copy the source's
 * timestamps onto each output and delete the source afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace webp2png
{
    [DesignerGenerated()]
    public class Form1 : Form
    {

        public Form1()
        {
            // Load only fires when the form is first shown, after InitializeComponent has already
            // built the controls these handlers read.
            Load += new EventHandler(Form1_Load);
            DragEnter += new DragEventHandler(Form1_DragEnter);
            DragDrop += new DragEventHandler(Form1_DragDrop);
            InitializeComponent();
        }

        // Form は、コンポーネント一覧に後処理を実行するために dispose をオーバーライドします。
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even when disposing the designer components
            // throws.
            try
            {
                if (disposing && components is not null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // 場合によっては、Windows フォーム デザイナーで必要になることがあります。
        private IContainer components;

        // メモ: 以下のプロシージャは Windows フォーム デザイナーで必要です。
        // Windows フォーム デザイナーを使用して変更できます。  
        // コード エディターを使って変更しないでください。
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Form1));
            cbEXjpg = new CheckBox();
            cbEXpng = new CheckBox();
            nudQuality = new NumericUpDown();
            Label1 = new Label();
            Label2 = new Label();
            chkKeepDate = new CheckBox();
            chkAutoDelete = new CheckBox();
            ((ISupportInitialize)nudQuality).BeginInit();
            SuspendLayout();
            // 
            // cbEXjpg
            // 
            cbEXjpg.AutoSize = true;
            cbEXjpg.Checked = true;
            cbEXjpg.CheckState = CheckState.Checked;
            cbEXjpg.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            cbEXjpg.Location = new Point(57, 68);
            cbEXjpg.Name = "cbEXjpg";
            cbEXjpg.Size = new Size(55, 25);
            cbEXjpg.TabIndex = 0;
            cbEXjpg.Text = "JPG";
            cbEXjpg.UseVisualStyleBackColor = true;
            // 
            // cbEXpng
            // 
            cbEXpng.AutoSize = true;
            cbEXpng.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            cbEXpng.Location = new Point(57, 107);
            cbEXpng.Name = "cbEXpng";
            cbEXpng.Size = new Size(61, 25);
            cbEXpng.TabIndex = 1;
            cbEXpng.Text = "PNG";
            cbEXpng.UseVisualStyleBackColor = true;
            // 
            // nudQuality
            // 
            nudQuality.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            nudQuality.Location = new Point(185, 67);
            nudQuality.Minimum = new decimal(new int[] { 75, 0, 0, 0 });
            nudQuality.Name = "nudQuality";
            nudQuality.Size = new Size(52, 29);
            nudQuality.TabIndex = 2;
            nudQuality.Value = new decimal(new int[] { 90, 0, 0, 0 });
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            Label1.Location = new Point(137, 69);
            Label1.Name = "Label1";
            Label1.Size = new Size(42, 21);
            Label1.TabIndex = 3;
            Label1.Text = "画質";
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            Label2.Location = new Point(17, 19);
            Label2.Name = "Label2";
            Label2.Size = new Size(251, 21);
            Label2.TabIndex = 4;
            Label2.Text = "webpやavifなどをドラッグアンドドロップ";
            // 
            // chkKeepDate
            // 
            chkKeepDate.AutoSize = true;
            chkKeepDate.Checked = true;
            chkKeepDate.CheckState = CheckState.Checked;
            chkKeepDate.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            chkKeepDate.Location = new Point(57, 147);
            chkKeepDate.Name = "chkKeepDate";
            chkKeepDate.Size = new Size(105, 25);
            chkKeepDate.TabIndex = 5;
            chkKeepDate.Text = "日付を保持";
            chkKeepDate.UseVisualStyleBackColor = true;
            // 
            // chkAutoDelete
            // 
            chkAutoDelete.AutoSize = true;
            chkAutoDelete.Font = new Font("Yu Gothic UI", 12.0f, FontStyle.Regular, GraphicsUnit.Point);
            chkAutoDelete.Location = new Point(57, 184);
            chkAutoDelete.Name = "chkAutoDelete";
            chkAutoDelete.Size = new Size(194, 25);
            chkAutoDelete.TabIndex = 6;
            chkAutoDelete.Text = "変換後に元ファイルを削除";
            chkAutoDelete.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7.0f, 15.0f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 231);
            Controls.Add(chkAutoDelete);
            Controls.Add(chkKeepDate);
            Controls.Add(Label2);
            Controls.Add(Label1);
            Controls.Add(nudQuality);
            Controls.Add(cbEXpng);
            Controls.Add(cbEXjpg);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Form1";
            Text = "webp2png";
            ((ISupportInitialize)nudQuality).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Each control property only wraps its backing field. The Synchronized setter locks on the
        /// form instance while assigning, and the getter takes no lock.
        /// </summary>
        internal virtual CheckBox cbEXjpg
        {
            get
            {
                return _cbEXjpg;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _cbEXjpg = value;
            }
        }

        private CheckBox _cbEXjpg;
        internal virtual CheckBox cbEXpng
        {
            get
            {
                return _cbEXpng;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _cbEXpng = value;
            }
        }

        private CheckBox _cbEXpng;
        internal virtual NumericUpDown nudQuality
        {
            get
            {
                return _nudQuality;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _nudQuality = value;
            }
        }

        private NumericUpDown _nudQuality;
        internal virtual Label Label1
        {
            get
            {
                return _Label1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        private Label _Label1;
        internal virtual Label Label2
        {
            get
            {
                return _Label2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label2 = value;
            }
        }

        private Label _Label2;
        internal virtual CheckBox chkKeepDate
        {
            get
            {
                return _chkKeepDate;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _chkKeepDate = value;
            }
        }

        private CheckBox _chkKeepDate;
        internal virtual CheckBox chkAutoDelete
        {
            get
            {
                return _chkAutoDelete;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _chkAutoDelete = value;
            }
        }

        private CheckBox _chkAutoDelete;

        private void Form1_Load(object sender, EventArgs e)
        {
            // ドラッグ アンド ドロップを有効にします
            AllowDrop = true;
        }

        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-list drags get the Copy effect. Text or other data shows the no-drop
            // cursor, and no DragDrop event follows.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            // ドロップされたファイルを取得
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files.Length > 0)
            {
                // Files are converted one after another inside the event handler on the UI thread,
                // so the window does not respond until the whole drop is processed.
                foreach (string filePath in files)
                {
                    try
                    {
                        // webpをpngに変換
                        ConvertWebpToPng(filePath);
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whatever its cause, gets this same message. Activate
                        // brings the window to the front before the modal box is shown.
                        Activate();
                        MessageBox.Show(this, "Magick.Native-Q8-x86.dll を用意してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // The loop stops at the first failure: files later in the drop are not
                        // attempted, while files before it stay converted.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// webpファイルを画像に変換
        /// </summary>
        /// <param name="filePath">変換したいファイルの絶対パス</param>
        private void ConvertWebpToPng(string filePath)
        {
            // webpを開く
            using (var image = new ImageMagick.MagickImage(filePath))
            {
                // 画像のクオリティを数値コントロールに合わせる
                image.Quality = Convert.ToUInt32(nudQuality.Value);

                // 画像に付与されたコメントをクリア
                image.Comment = "";

                // 元ファイルの日時は、出力で上書きされる前に取得しておく
                DateTime creationTime = File.GetCreationTime(filePath);
                DateTime lastWriteTime = File.GetLastWriteTime(filePath);
                DateTime lastAccessTime = File.GetLastAccessTime(filePath);

                // Both outputs reuse this variable. Each keeps the source folder and base name and
                // swaps only the extension, e.g. pics\cat.webp gives pics\cat.jpg and
                // pics\cat.png.
                string fileNameNew = "";
                // Records whether any format was written. With both boxes unchecked, nothing is
                // written and the source is never deleted.
                bool isExport = false;
                // Turns true when an output name equals the source ignoring case, e.g. dropping
                // cat.JPG with JPG checked writes over cat.JPG itself.
                bool isOverwritten = false;
                // チェックされた形式で出力
                if (cbEXjpg.Checked)
                {
                    // 新ファイル名
                    fileNameNew = Path.Combine(Path.GetDirectoryName(filePath), $"{Path.GetFileNameWithoutExtension(filePath)}.jpg");
                    // 出力
                    image.Write(fileNameNew);
                    isExport = true;
                    isOverwritten |= string.Equals(fileNameNew, filePath, StringComparison.OrdinalIgnoreCase);

                    //日付保持オプションが有効な場合
                    if (chkKeepDate.Checked)
                    {
                        this.chgdate(creationTime, lastWriteTime, lastAccessTime, fileNameNew);
                    }
                }

                // The JPG and PNG choices are independent checks, so with both set the same
                // decoded image is written twice, JPEG first.
                if (cbEXpng.Checked)
                {
                    fileNameNew = Path.Combine(Path.GetDirectoryName(filePath), $"{Path.GetFileNameWithoutExtension(filePath)}.png");
                    image.Write(fileNameNew);
                    isExport = true;
                    // Because this uses |=, one matching output is enough to keep the source from
                    // being deleted below, since deleting it would remove the file just written.
                    isOverwritten |= string.Equals(fileNameNew, filePath, StringComparison.OrdinalIgnoreCase);

                    //日付保持オプションが有効な場合
                    if (chkKeepDate.Checked)
                    {
                        // The dates were read before either write, so a source written over by
                        // the JPEG or PNG output still gives its own.
                        this.chgdate(creationTime, lastWriteTime, lastAccessTime, fileNameNew);
                    }
                }

                //出力が行われ、元ファイルの削除が有効な場合
                if (isExport && chkAutoDelete.Checked && !isOverwritten)
                {

                    // ファイルを削除
                    File.Delete(filePath);
                }
            }
        }

        //日付を保持するメゾット
        private void chgdate(DateTime creationTime, DateTime lastWriteTime, DateTime lastAccessTime, string fileB)
        {

            // ファイル B の作成日時を、ファイル A 作成日時と同じ設定する。
            File.SetCreationTime(fileB, creationTime);
            // ファイル B の更新日時を、ファイル A 更新日時と同じ設定する。
            File.SetLastWriteTime(fileB, lastWriteTime);
            // ファイル B の前回アクセス日時を、ファイル A 前回アクセス日時と同じ設定する。
            File.SetLastAccessTime(fileB, lastAccessTime);
        }
    }
}
