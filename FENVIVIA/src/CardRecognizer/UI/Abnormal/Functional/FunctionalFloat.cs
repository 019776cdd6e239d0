/*
 * A vertical strip of six buttons (front, back, rotate, discard, download and next) whose click
 * handlers come from the constructor. ChangeFunctionalItems then shows or hides each button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Functional
{
    /// <summary>
    /// 卡图像右上角浮动的功能按钮：正面、反面、旋转、抛弃、下载、下一张
    /// </summary>
    public class FunctionalFloat : FlowLayoutPanel
    {
        private Button btnFront;
        private Button btnBack;
        private Button btnXuan;
        private Button btnRemove;
        private Button btnDownload;
        private Button btnNext;

        public FunctionalFloat(EventHandler FrontEventIn,
            EventHandler BackEventIn,
            EventHandler XuanEventIn,
            EventHandler DropEventIn,
            EventHandler DownloadEventIn,
            EventHandler NextEventIn)
        {
            // A TopDown flow without wrapping, together with GrowAndShrink, sizes the panel to one
            // column of the visible buttons only, because hidden controls take no space in the
            // flow. Six visible buttons of 26px, each with a 4px bottom margin, give 180px.
            this.FlowDirection = FlowDirection.TopDown;
            this.WrapContents = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.Transparent;
            this.Margin = new Padding(0);
            // Buttons are added in call order, which fixes their order from top to bottom. A null
            // handler attaches nothing.
            btnFront = NewButton("btnFront", "正面", FrontEventIn);
            btnBack = NewButton("btnBack", "反面", BackEventIn);
            btnXuan = NewButton("btnXuan", "旋转", XuanEventIn);
            btnRemove = NewButton("btnRemove", "抛弃", DropEventIn);
            btnDownload = NewButton("btnDownload", "下载", DownloadEventIn);
            btnNext = NewButton("btnNext", "下一张", NextEventIn);
        }

        private Button NewButton(string name, string text, EventHandler click)
        {
            Button btn = new Button();
            btn.Name = name;
            btn.Text = text;
            btn.Size = new Size(60, 26);
            btn.Margin = new Padding(0, 0, 0, 4);
            btn.BackColor = Color.White;
            btn.Click += click;
            this.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// 显示或隐藏各功能项
        /// </summary>
        public void ChangeFunctionalItems(bool front, bool back, bool xuan, bool remove, bool download, bool next)
        {
            // Each flag sets the visibility of one button, and the panel resizes to match at its
            // next layout.
            btnFront.Visible = front;
            btnBack.Visible = back;
            btnXuan.Visible = xuan;
            btnRemove.Visible = remove;
            btnDownload.Visible = download;
            btnNext.Visible = next;
        }
    }
}
