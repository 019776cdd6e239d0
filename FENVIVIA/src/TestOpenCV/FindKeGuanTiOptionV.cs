/*
 * Finds blocks of option boxes in one region of a scanned sheet and maps each padded block rect to
 * the count of cells inside it divided by optionCount. FindObjectiveBigBlock drives the path: crop
 * and binarize, find contour rects, drop small and skewed ones, merge neighbours, and redraw them
 * as outlines on a blank image. Row and column bands of that image are intersected to get cell
 * rects, which are grouped into rows. Every (optionCount+1)-th row from the first is dropped, rows
 * are split into blocks at wide gaps, and blocks are regrouped by orientation. Several steps
 * change the lists they receive in place.
 */
using FENVIVIA.TemplateBuilder.CV.Utils;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TestOpenCV
{
    public class FindKeGuanTiOptionV
    {

        /// <summary>
        /// Shared by all the static methods; RectProssesor does every containment and closeness
        /// test, including those inside lambdas.
        /// </summary>
        private static IMatProsessor MatProssesor = new MatProsessor();
        private static IRectProsessor RectProssesor = new RectProsessor();

        /// <summary>
        /// x, y, width and height select the region of bitmap; blockOrientation 0 orders blocks
        /// row-first and any other value column-first (see FindBigBlock). Two blocks with identical
        /// rects would make Dictionary.Add throw.
        /// </summary>
        public static Dictionary<Rect, int> FindObjectiveBigBlock(
             int blockCount,//每行有多少个小块
             int optionCount,//每块题有多少选项
             int qsCount,//每个大题有多少小题
            Bitmap bitmap, int x, int y, int width, int height, int blockOrientation)
        {
            // Rects within 6 pixels of each other on both axes are merged; contours narrower or
            // shorter than 9 pixels are dropped.
            int mergeRate = 6;//合并每个轮廓的速率
            int removeWidth = 9;//去除小轮廓的宽度

            // towVlauesMat is the cropped colour region; the binarized and denoised Mats are
            // derived from it, and the debug drawings use resultMat only for its size.
            Mat towVlauesMat = MatProssesor.ToMat(bitmap, new Rect(x, y, width, height));
            Mat resultMat = MatProssesor.TowValues(towVlauesMat);
            // Level 4 gives a 3x3 median followed by a 5x5 box blur before contours are found.
            Mat resultMaxDeniosedMat = MatProssesor.DenoisedMat(resultMat, 4);
            List<Rect> rectList = MatProssesor.FindContours(resultMaxDeniosedMat);


            MatProssesor.DebugShowMat(resultMat, rectList, "合并之前的轮廓");

            // Order matters: removing small rects first keeps every height at 9 or more, so the
            // ratio test in RemoveSpecialRect never divides by zero. Both calls edit rectList in
            // place and return it.
            rectList = FindKeGuanTiOptionV.RemoveSmallRect(rectList, removeWidth);
            MatProssesor.DebugShowMat(resultMat, rectList, "去除小轮廓");

            rectList = FindKeGuanTiOptionV.RemoveSpecialRect(rectList);
            MatProssesor.DebugShowMat(resultMat, rectList, "去除比例严重失调的轮廓");

            // MorgeRects consumes rectList as it works, leaving at most one rect in it.
            var mergedRectList = FindKeGuanTiOptionV.MorgeRects(rectList, mergeRate);

            // mergedMat is not the scan but a white image with the merged rects drawn as black
            // outlines; every later band search runs on these outlines.
            Mat mergedMat = MatProssesor.DebugShowMat(resultMat, mergedRectList, "合并之后的轮廓");
            //重复做相与操作

            Mat horizonMat = MatProssesor.ToHorizontalMat(mergedMat);
            Mat verticalMat = MatProssesor.ToVerticalMat(mergedMat);

            Mat andRectMat = new Mat();
            // horizonMat is bright in rows that cross an outline and verticalMat in columns that
            // do; their AND keeps the cells where the two meet, and the contours of those cells
            // become andRectList.
            Cv2.BitwiseAnd(horizonMat, verticalMat, andRectMat);
            var andRectList = MatProssesor.FindContours(andRectMat);
            MatProssesor.DebugShowMat(resultMat, andRectList, "横竖交集轮廓");

            //抛弃横竖交叉的轮廓
            mergedRectList = FindKeGuanTiOptionV.RemoveUnusedRects(mergedRectList, andRectList);
            MatProssesor.DebugShowMat(resultMat, andRectList, "横竖交集轮廓抛弃多余的轮廓");


            //找到横轴内的轮廓,二维数组，第一个数组每一行的大块，第二个数组是每块的小块
            var rows = FindKeGuanTiOptionV.FindRows(andRectList, mergedMat);
            // Drops rows 0, optionCount+1, 2(optionCount+1) and so on, which this code treats as
            // question-number rows.
            rows = FindKeGuanTiOptionV.RemoveQsNameRectList(rows, optionCount);
            mergedMat = MatProssesor.DebugShowMat(resultMat, rows, "合并去除题号之后的轮廓");

            // Each row is cut into blocks at wider-than-average gaps, and each block is reduced to
            // its bounding rect.
            var rowBlockRows = FindKeGuanTiOptionV.FindRowBlock(rows, mergedMat, optionCount, blockCount, qsCount);
            MatProssesor.DebugShowMat(resultMat, rowBlockRows, "每一行的大块");

            //找到块，赋值为顺序
            var bigBlockList = FindKeGuanTiOptionV.FindBigBlock(rowBlockRows, blockOrientation, blockCount, optionCount);
            MatProssesor.DebugShowMat(resultMat, bigBlockList, "初始大块");
            // Each block grows 5 pixels on every side before cells are counted against it.
            var finalBigBlockList = FindKeGuanTiOptionV.FindFinalBigBlockList(bigBlockList, 5);
            MatProssesor.DebugShowMatAndSequence(mergedMat, finalBigBlockList, "放大后的大块");
            Dictionary<Rect, int> maxOptionDic = new Dictionary<Rect, int>();
            foreach (var bigBlock in finalBigBlockList)
            {
                // Counts the cell rects fully inside the padded block and divides by optionCount
                // using integer division, e.g. 22 cells with 4 options gives 5.
                int maxOption = andRectList.Count(item => RectProssesor.RectInRect(item, bigBlock)) / optionCount;
                maxOptionDic.Add(bigBlock, maxOption);
            }
            return maxOptionDic;
        }



        /// <summary>
        /// 所有横轴上轮廓都放在这里，二维数组
        /// </summary>
        /// <param name="rectlist"></param>
        /// <param name="mat"></param>
        /// <returns></returns>
        private static List<List<Rect>> FindRows(List<Rect> rectlist, Mat mat)
        {
            // Row bands come from the outline image, not from rectlist; each band collects every
            // rect whose top-left corner lies in it.
            Mat horizontalMat = MatProssesor.ToHorizontalMat(mat);
            MatProssesor.DebugShowMat(horizontalMat, "heng", false);
            var horizontalList = MatProssesor.FindContours(horizontalMat);
            MatProssesor.DebugShowMat(horizontalMat, horizontalList, "heng rect", false);
            List<List<Rect>> allRowList = new List<List<Rect>>();
            foreach (Rect hRect in horizontalList)
            {
                var rowList = new List<Rect>();
                foreach (Rect rect in rectlist)
                {
                    if (RectProssesor.PointInRect(rect.Location, hRect))
                    {
                        rowList.Add(rect);
                    }
                }
                rowList.Sort((a, b) => { return a.X - b.X; });
                // Empty bands are skipped, and the kept rows are then ordered top to bottom by the
                // Y of each row's leftmost rect.
                if (rowList.Count > 0)
                {
                    allRowList.Add(rowList);
                }
            }
            // Bands that caught no rect are not kept, so a[0] always exists here.
            allRowList.Sort((a, b) => { var ra = a[0]; var rb = b[0]; return ra.Location.Y - rb.Location.Y; });
            return allRowList;
        }

        private static List<Rect> RemoveUnusedRects(List<Rect> mergedRectList, List<Rect> andRectList)
        {
            List<Rect> removeList = new List<Rect>();
            foreach (var andRect in andRectList)
            {
                // Find returns a default Rect, whose X is 0, when no merged rect lies inside
                // andRect, so an X of 0 marks that cell for removal.
                var foundRect = mergedRectList.Find(inRect => { return RectProssesor.RectInRect(inRect, andRect); });
                if (foundRect.X == 0)
                {
                    removeList.Add(andRect);
                }
            }
            // Removal runs after the scan, so andRectList is not changed while it is being
            // enumerated; the caller's list shrinks.
            foreach (var rec in removeList)
            {
                andRectList.Remove(rec);
            }
            return mergedRectList;
        }
        /// <summary>
        /// 去除比例严重失调的轮廓
        /// </summary>
        /// <param name="sourceList"></param>
        /// <returns></returns>
        private static List<Rect> RemoveSpecialRect(List<Rect> sourceList)
        {
            var removeList = sourceList.FindAll(item =>
            {
                // A width-to-height ratio above 10 or below 0.1 is dropped: 100x9 gives 11.1 and
                // goes, while 90x9 gives exactly 10 and stays.
                return ((float)item.Width / (float)item.Height) > 10 || ((float)item.Width / (float)item.Height) < 0.1;
            });
            foreach (var item in removeList)
            {
                // Remove deletes by value; duplicates each appear in removeList, so all copies go.
                // sourceList is edited in place and returned.
                sourceList.Remove(item);
            }
            return sourceList;
        }


        /// <summary>
        /// 去除小轮廓
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="removeWidth"></param>
        /// <returns></returns>
        private static List<Rect> RemoveSmallRect(List<Rect> sourceList, int removeWidth)
        {
            var removeList = sourceList.FindAll(item =>
            {
                // A rect goes if either side is under removeWidth; with 9, a 40x8 rect is removed
                // and a 9x9 one is kept.
                return item.Width < removeWidth || item.Height < removeWidth;
            });
            foreach (var item in removeList)
            {
                sourceList.Remove(item);
            }
            return sourceList;
        }

        /// <summary>
        /// 合并临近轮廓
        /// </summary>
        /// <param name="rectlist"></param>
        /// <param name="mergeRate"></param>
        /// <returns></returns>
        private static List<Rect> MorgeRects(List<Rect> rectlist, int mergeRate)
        {
            // Each pass merges rects only with the first rect of a group, so chains need repeat
            // passes. With distance 6, same-row rects of width 10 at X 0, 14 and 28 become
            // (0,0,24,10) plus the third after one pass, and a single rect after the second. Four
            // passes always run.
            var mergedList = MergeClosedRect(rectlist, mergeRate);
            mergedList = MergeClosedRect(mergedList, mergeRate);
            mergedList = MergeClosedRect(mergedList, mergeRate);
            mergedList = MergeClosedRect(mergedList, mergeRate);
            return mergedList;
        }

        /// <summary>
        /// 去除题号的轮廓
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="optionCount"></param>
        /// <returns></returns>
        private static List<List<Rect>> RemoveQsNameRectList(List<List<Rect>> rows, int optionCount)
        {
            List<List<Rect>> removeList = new List<List<Rect>>();
            for (int i = 0; i < rows.Count; i++)
            {
                // Indices are picked against the original numbering before any removal; with
                // optionCount 4, rows 0, 5 and 10 are chosen. Removal is by list reference, so
                // each chosen row goes once.
                if (i % (optionCount + 1) == 0)
                {
                    removeList.Add(rows[i]);
                }
            }
            removeList.ForEach(item => { rows.Remove(item); });
            return rows;
        }

        /// <summary>
        /// 找到整个横轴对应行的大块
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="mat"></param>
        /// <param name="optionCount"></param>
        /// <param name="blockCount"></param>
        /// <returns></returns>
        private static List<List<Rect>> FindRowBlock(List<List<Rect>> rows, Mat mat, int optionCount, int blockCount, int qsCount)
        {
            //每个子列表代表对应的行的所有块，比如：[2*11]列表中存储着第二行所有块的小cell
            List<List<List<Rect>>> rowsBlockList = new List<List<List<Rect>>>();
            foreach (var rowItem in rows)
            {
                var rowsBlockItem = new List<List<Rect>>();//存储着所有的行块 
                // A row with one rect, a blockCount of 1, or no more rects than qsCount is kept
                // whole as a single block.
                if (rowItem.Count == 1 || blockCount == 1 || rowItem.Count <= qsCount)
                {
                    rowsBlockItem.Add(rowItem);
                    rowsBlockList.Add(rowsBlockItem);
                }
                else
                {
                    int marginLeftSum = 0;
                    int markinRightCount = 0;
                    for (int i = 0; i < rowItem.Count; i++)
                    {
                        // The average covers the gaps after indexes 1 to Count-2, leaving out the
                        // gap after the first rect. This branch has Count above qsCount; a
                        // two-rect row with qsCount below 2 gives a count of 0 and the division
                        // throws.
                        if (i != 0 && i != rowItem.Count - 1)
                        {
                            int readlyMargin = rowItem[i + 1].X - (rowItem[i].X + rowItem[i].Width);
                            marginLeftSum = marginLeftSum + readlyMargin;
                            markinRightCount++;
                        }
                    }

                    // Integer division happens before the float conversion, so the average is
                    // truncated: gaps summing 81 over 4 give 20, not 20.25.
                    float singleMarginCenter = marginLeftSum / markinRightCount;
                    var tempList = new List<Rect>();
                    // Trace: rects at X 0, 20, 40, 100, 120, 140 with width 10 have counted gaps
                    // 10, 50, 10, 10, averaging 20. The 50 after index 2 exceeds it and closes
                    // [0..2], and the last index closes [3..5]. Index 0 never ends a block.
                    for (int i = 0; i < rowItem.Count; i++)
                    {
                        tempList.Add(rowItem[i]);
                        if (i != 0)
                        {
                            if (i == rowItem.Count - 1)
                            {
                                rowsBlockItem.Add(tempList);
                            }
                            else
                            {
                                var currMargin = rowItem[i + 1].X - (rowItem[i].X + rowItem[i].Width);
                                if (currMargin > singleMarginCenter)
                                {
                                    rowsBlockItem.Add(tempList);
                                    tempList = new List<Rect>();
                                }
                            }
                        }
                    }
                    rowsBlockList.Add(rowsBlockItem);
                }
            }

            //找到子大块的最小rect
            List<List<Rect>> mergedRowsBlockList = new List<List<Rect>>();
            foreach (var rowBlockItem in rowsBlockList)
            {
                var mergedSingleBlockItem = new List<Rect>();
                foreach (var singleBlockItem in rowBlockItem)
                {
                    // Each block becomes its bounding rect; no block is empty, since each holds at
                    // least the rect that closed it.
                    mergedSingleBlockItem.Add(RectProssesor.MergeRect(singleBlockItem));
                }
                mergedRowsBlockList.Add(mergedSingleBlockItem);
            }
            return mergedRowsBlockList;
        }
        /// <summary>
        /// 找到每个横轴行块
        /// </summary>
        /// <param name="rowBlockRows"></param>
        /// <param name="blockOrientation"></param>
        /// <param name="blockCount"></param>
        /// <returns></returns>
        private static List<Rect> FindBigBlock(List<List<Rect>> rowBlockRows, int blockOrientation, int blockCount, int qsCount)
        {
            var bigBlockList = new List<Rect>();//最终的大块，小块的Rect
            if (blockOrientation == 0)//横向的
            {
                //题行的数量
                int springCount = rowBlockRows[0].Count;
                for (int i = 0; i < blockCount; i++)
                {
                    List<Rect> tempList = new List<Rect>();
                    //question
                    for (int j = 0; j < qsCount; j++)
                    {
                        // A missing row or column ends that block early and the rows gathered so
                        // far are merged; if none were gathered, MergeRect throws on the empty
                        // list.
                        try
                        {
                            tempList.Add(rowBlockRows[i / springCount * qsCount + j][i % springCount]);
                        }
                        catch (System.ArgumentOutOfRangeException)
                        {
                            break;
                        }
                    }
                    bigBlockList.Add(RectProssesor.MergeRect(tempList));
                }
            }
            else
            {
                #region 重排算法

                // Column-first: springCount is the row count divided by qsCount in integer
                // division, so with fewer than qsCount rows it is 0 and i % 0 throws. With 10 rows
                // and qsCount 5, springCount is 2 and block 3 uses rows 5 to 9, column 1, so
                // numbering runs down each column first.
                int springCount = rowBlockRows.Count / qsCount;

                for (int i = 0; i < blockCount; i++)
                {
                    List<Rect> tempList = new List<Rect>();
                    //question
                    for (int j = 0; j < qsCount; j++)
                    {
                        try
                        {
                            tempList.Add(rowBlockRows[i % springCount * qsCount + j][i / springCount]);
                        }
                        catch (System.ArgumentOutOfRangeException)
                        {
                            break;  //主要是针对最后不够行让其跳出
                        }
                    }
                    bigBlockList.Add(RectProssesor.MergeRect(tempList));
                }

                #endregion

            }
            return bigBlockList;
        }


        /// <summary>
        /// 找到最终的块并且放大
        /// </summary>
        /// <param name="bigBlockList"></param>
        /// <param name="zoonOutRate"></param>
        /// <returns></returns>
        private static List<Rect> FindFinalBigBlockList(List<Rect> bigBlockList, int zoonOutRate)
        {
            List<Rect> finalRectList = new List<Rect>();
            foreach (var item in bigBlockList)
            {
                // Grows each rect by zoonOutRate on every side without clipping to the image:
                // (10,10,50,20) with 5 becomes (5,5,60,30).
                finalRectList.Add(new Rect(item.X - zoonOutRate, item.Y - zoonOutRate,
                   item.Width + zoonOutRate * 2, item.Height + zoonOutRate * 2));
            }
            return finalRectList;
        }


        /// <summary>
        /// 合并距离相当近的轮廓
        /// </summary>
        /// <param name="inRectList"></param>
        /// <param name="distancePixel"></param>
        /// <returns></returns>
        private static List<Rect> MergeClosedRect(List<Rect> inRectList, int distancePixel)
        {
            List<Rect> needMergedList = new List<Rect>();
            if (inRectList.Count > 1)
            {
                List<Rect> needMergeList = new List<Rect>();
                // The first rect is the seed, and every other rect close to that seed (not to the
                // growing union) joins it; copies equal to the seed are skipped here but are
                // removed along with it below.
                needMergeList.Add(inRectList[0]);
                foreach (var item in inRectList)
                {
                    if (item != inRectList[0] && FindKeGuanTiOptionV.RectsIsClosed(inRectList[0], item, distancePixel))
                    {
                        needMergeList.Add(item);
                    }
                }
                needMergedList.Add(RectProssesor.MergeRect(needMergeList));
                // Edits the caller's list: the group is removed and the rest recurses, so after
                // the outermost call at most one rect remains in inRectList.
                inRectList.RemoveAll(item => { return needMergeList.Contains(item); });
                needMergedList.AddRange(MergeClosedRect(inRectList, distancePixel));
            }
            else if (inRectList.Count == 1)
            {
                // A single remaining rect ends the recursion as its own group; an empty list gives
                // an empty result.
                needMergedList.Add(inRectList[0]);
            }
            return needMergedList;

        }
        private static bool RectsIsClosed(Rect rectA, Rect rectB, int distancePixel)
        {
            bool isClosed = false;
            // Close means a corner of one lies inside the other, or both axis gaps are within
            // distancePixel, with an overlapping axis counting as -1.
            if (RectProssesor.RectOverlap(rectA, rectB) || RectProssesor.DistanceLessThen(rectA, rectB, distancePixel))
            {
                return true;
            }
            return isClosed;
        }


    }
}
