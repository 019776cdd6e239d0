/*
 * Builds an objective-question batch template. The constructor shows a settings dialog and copies
 * the layout settings from the dialog's static members. It then asks a horizontal or vertical
 * detector for the answer blocks inside the selection. The question numbers and names are split
 * among the blocks in order, and each block becomes a KeGuanTiBatchBlock in BlockModelList.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.MainApp.TemplateBuilder.UI;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 客观题批次模板
    /// </summary>
    public class KeGuanTiBatchTmpl : BaseTmpl
    {
        /// <summary>
        /// 区块排序方式，水平，垂直
        /// </summary>
        public int BlockOrientation { get; set; }

        /// <summary>
        /// 题目的排序方式，水平，垂直
        /// </summary>
        public int QsOrientation { get; set; }

        public List<string> QuestionNos { get; set; }

        public List<string> QuestionNames { get; set; }
        /// <summary>
        /// Static, so every instance shares the value set by the latest constructor run.
        /// </summary>
        public static int HBlockCount { get; set; }
        #region === 以下为模板所需字段

        /// <summary>
        /// 模块个数（批次）,单行内模块个数
        /// </summary>
        public int BlockCount { get; set; }

        /// <summary>
        /// 每个模块下题目个数
        /// </summary>
        public int QsCountPerBlock { get; set; }

        /// <summary>
        /// 选项个数
        /// </summary>
        public int OptionsCount { get; set; }

        public List<KeGuanTiBatchBlock> BlockModelList { get; set; }

        #endregion

        public KeGuanTiBatchTmpl()
            : base()
        {

        }

        public KeGuanTiBatchTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // The dialog is modal, so construction waits for it. A cancelled dialog leaves
            // IsCreatedSuccessful false and BlockModelList null.
            var form = new PaperQuizBatchMatcherForm();
            form.ShowDialog();
            if (!form.IsOk)
            {
                IsCreatedSuccessful = false;
                return;
            }
            IsCreatedSuccessful = true;

            //区快排序方式
            BlockOrientation = PaperQuizBatchMatcherForm.BlockOrientation;

            //题目排序方式
            QsOrientation = PaperQuizBatchMatcherForm.QsOrientation;

            QuestionNos = PaperQuizBatchMatcherForm.QuestionNos;
            QuestionNames = PaperQuizBatchMatcherForm.QuestionNames;
            //模块个数（批次个数）/横行模块数
            BlockCount = PaperQuizBatchMatcherForm.BlockCount;

            HBlockCount = PaperQuizBatchMatcherForm.HBlockCount;
            //每个模块下题目个数
            QsCountPerBlock = PaperQuizBatchMatcherForm.QsCountPerBlock;

            //选项个数
            OptionsCount = PaperQuizBatchMatcherForm.OptionsCount;

            Dictionary<OpenCvSharp.Rect, int> dicBlocks = new Dictionary<OpenCvSharp.Rect, int>();

            try
            {
                // QsOrientation 0 selects the horizontal detector, which also takes HBlockCount;
                // any other value uses the vertical one. Both map block rectangles to their
                // question counts.
                if (QsOrientation == 0)
                {
                    dicBlocks = TestOpenCV.FindKeGuanTiOptionH.FindObjectiveBigBlock(BlockCount, HBlockCount, OptionsCount, QsCountPerBlock, image, (int)x, (int)y, (int)width, (int)height, BlockOrientation);
                }
                else
                {
                    dicBlocks = TestOpenCV.FindKeGuanTiOptionV.FindObjectiveBigBlock(BlockCount, OptionsCount, QsCountPerBlock, image, (int)x, (int)y, (int)width, (int)height, BlockOrientation);
                }
            }
            catch (Exception e)
            {
                // With a single block, a detection failure falls back to the whole selection as
                // one block of QsCountPerBlock questions, already in page coordinates. Any other
                // failure is rethrown.
                if (BlockCount == 1)
                {
                    OpenCvSharp.Rect blockRect = new OpenCvSharp.Rect((int)x, (int)y, (int)width, (int)height);
                    dicBlocks.Add(blockRect, QsCountPerBlock);

                    BlockModelList = new List<KeGuanTiBatchBlock>();

                    int i = 0;
                    foreach (var block in dicBlocks)
                    {
                        var model = new KeGuanTiBatchBlock();
                        model.BlockRect = block.Key;
                        model.QuestionNos = QuestionNos.GetRange(i * block.Value, block.Value);
                        model.QuestionNames = QuestionNames.GetRange(i * block.Value, block.Value);
                        model.QsCount = block.Value;

                        BlockModelList.Add(model);
                        i++;
                    }
                    return;
                }

                throw e;
            }

            BlockModelList = new List<KeGuanTiBatchBlock>();

            int num = 0;
            foreach (var block in dicBlocks)
            {
                // Detected rectangles are relative to the selection, so they are shifted by x and
                // y. Rect is a struct, so only this copy changes, not the dictionary key.
                OpenCvSharp.Rect item = block.Key;
                item.X = item.X + (int)x;
                item.Y = item.Y + (int)y;
                var model = new KeGuanTiBatchBlock();
                model.BlockRect = item;
                // Questions are dealt out consecutively in the dictionary's enumeration order, so
                // counts 5, 5 and 3 take ranges starting at 0, 5 and 10. GetRange throws if
                // QuestionNos or QuestionNames holds fewer items than the counts add up to.
                model.QuestionNos = QuestionNos.GetRange(num, block.Value);
                model.QuestionNames = QuestionNames.GetRange(num, block.Value);
                model.QsCount = block.Value;

                BlockModelList.Add(model);
                num += block.Value;
            }
        }
    }
}
