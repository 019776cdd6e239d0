/*
 * Finds the answer-block rectangles of a horizontal objective-question table inside a region of a
 * bitmap and maps each block to its question count. The region is binarized, denoised and searched
 * for contours, and contours that are too small or too stretched are dropped. The rest are merged
 * and grouped into rows, each row holding groups of one question-number strip plus optionCount
 * option columns. The strips are removed and each row is split into per-question blocks by gap
 * size. Blocks from qsCount consecutive rows are then joined into big blocks, ordered by row or by
 * column, and each is widened by two pixels.
 */
using System;
using OpenCvSharp;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using FENVIVIA.TemplateBuilder.CV.Utils;



namespace TestOpenCV
{
    /// <summary>
    /// Holds only static methods with no per-call state; the two helper instances at the end are
    /// shared by every call.
    /// </summary>
    public class FindKeGuanTiOptionH
    {
        /// <summary>
        /// 客观题横排纯块查找方案,整张表格为一个大块
        /// 只能查找同一种题型的数量，可以同时存在多个题号的题
        /// </summary>
        /// <param name="blockCount">要找的块数</param>
        /// <param name="hBlockCount">每行块数</param>
        /// <param name="optionCount">要找的每个块对应的题目数量</param>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static Dictionary<OpenCvSharp.Rect, int> FindObjectiveBigBlock(int blockCount, int hBlockCount, int optionCount, int qsCount, Bitmap bitmap, int x, int y, int width, int height, int blockOrientation)
        {
            //合并时横向距离的基准，个位数较好
            int mergeRate = 6;
            //去除小轮廓时小轮廓的边长基准
            int removeWidth = 9;

            // The rest of the pipeline works on the Mat taken from the (x, y, width, height)
            // region of the bitmap.
            Mat orgMat = MatProssesor.ToMat(bitmap, new OpenCvSharp.Rect(x, y, width, height));

            // Contours are searched on the binarized Mat after denoising, and the binarized Mat
            // (not the denoised one) is what the debug views draw on.
            Mat tempMat1 = MatProssesor.TowValues(orgMat);

            Mat denoisedMat = MatProssesor.DenoisedMat(tempMat1, 2);

            List<OpenCvSharp.Rect> rectlist = MatProssesor.FindContours(denoisedMat);

            MatProssesor.DebugShowMat(tempMat1, rectlist, "合并之前的轮廓", true);

            // This must run before RemoveSpecialRect: it leaves only rectangles at least 9 pixels
            // high, so the width/height ratio there never divides by zero.
            rectlist = RemoveSmallRect(rectlist, removeWidth);
            MatProssesor.DebugShowMat(tempMat1, rectlist, "去除小轮廓", true);

            rectlist = RemoveSpecialRect(rectlist);
            MatProssesor.DebugShowMat(tempMat1, rectlist, "去除比例严重失调的轮廓", true);




            // Each returned row is sorted left to right and, unless an exception is thrown, its
            // count is a multiple of optionCount + 1.
            List<List<OpenCvSharp.Rect>> rowRectLists = MorgeRects(rectlist, mergeRate, optionCount,hBlockCount, tempMat1);

            Mat rowRectListMat = MatProssesor.DebugShowMat(tempMat1, rowRectLists, "合并之后的轮廓", true);

            // After this each row holds only option columns; rowRectListMat, the image returned by
            // the debug call, is the drawing base for the later steps.
            rowRectLists = RemoveQsNameRectList(rowRectLists, optionCount);
            rowRectListMat = MatProssesor.DebugShowMat(tempMat1, rowRectLists, "合并去除题号之后的轮廓", true);

            List<List<OpenCvSharp.Rect>> rowBlockRows = FindRowBlock(rowRectLists, rowRectListMat, optionCount);
            MatProssesor.DebugShowMat(tempMat1, rowBlockRows, "每一行的大块", true);

            // If there are no more row blocks than blockCount, they are returned as they are and
            // not grouped by qsCount.
            List<OpenCvSharp.Rect> bigBlockListOri = FindBigBlock(rowBlockRows, blockOrientation, blockCount, qsCount);
            MatProssesor.DebugShowMat(tempMat1, bigBlockListOri, "初始大块", true);
            // Widens each block by 2 pixels on every side, so a 100x50 block becomes 104x54.
            List<OpenCvSharp.Rect> bigBlockList = FindFinalBigBlockList(bigBlockListOri, 2);

            MatProssesor.DebugShowMatAndSequence(rowRectListMat, bigBlockList, "放大后的大块");


            Dictionary<OpenCvSharp.Rect, int> qsDic = new Dictionary<OpenCvSharp.Rect, int>();

            // Every block gets the same value, qsCount; Dictionary.Add throws ArgumentException if
            // two blocks end up with identical rectangles.
            foreach (var block in bigBlockList)
            {
                qsDic.Add(block, qsCount);
            }

            return qsDic;
        }



        /// <summary>
        /// 去除尺寸小于removeWidth的轮廓
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="removeWidth"></param>
        /// <returns></returns>
        private static List<OpenCvSharp.Rect> RemoveSmallRect(List<OpenCvSharp.Rect> sourceList, int removeWidth)
        {
            // Removes from the caller's list in place and returns that same list. A rectangle
            // fails if either side is under removeWidth, so 40x8 is dropped even though it is
            // wide.
            List<OpenCvSharp.Rect> smallRects = sourceList.FindAll(item => item.Width < removeWidth || item.Height < removeWidth);

            foreach (var smallRect in smallRects)
            {
                sourceList.Remove(smallRect);
            }

            return sourceList;
        }
        
        /// <summary>
        /// 去除比例失调的轮廓
        /// </summary>
        private static List<OpenCvSharp.Rect> RemoveSpecialRect(List<OpenCvSharp.Rect> sourceList)
        {
            // Drops rectangles wider than 10 times their height or narrower than 0.1 times it; for
            // example, 120x10 (ratio 12) is removed and 90x10 (ratio 9) is kept.
            List<OpenCvSharp.Rect> smallRects = sourceList.FindAll(item => (float)item.Width / item.Height > 10 || (float)item.Width / item.Height < 0.1);

            foreach (var smallRect in smallRects)
            {
                sourceList.Remove(smallRect);
            }

            return sourceList;
        }



        /// <summary>
        /// 合并轮廓，如果是横排那就假设A、B题之间有两格间距，合并后的块必定有有A列和B列。
        /// 如果A、B列合并后的轮廓数量大于每行的块数X2，外边经常会有一个长条的轮廓，
        /// 于是再加大间距重新搞一次，去掉横向的长条轮廓
        /// </summary>
        /// <param name="rectlist"></param>
        /// <param name="mergeRate"></param>
        /// <param name="hBlockCount"></param>
        /// <returns></returns>
        private static List<List<OpenCvSharp.Rect>> MorgeRects(List<OpenCvSharp.Rect> rectlist, int mergeRate, int optionCount, int hBlockCount, Mat towVluesMat)
        {
            // MergeClosedRect empties the list it is given. Closeness is only tested against the
            // first rectangle of each group, so rectangles that become close only after their
            // neighbours grow need this second pass.
            List<OpenCvSharp.Rect> mergedClosedRectList = MergeClosedRect(rectlist, mergeRate);
            mergedClosedRectList = MergeClosedRect(mergedClosedRectList, mergeRate);

            Mat mergedClosedRectListMat = MatProssesor.DebugShowMat(towVluesMat, mergedClosedRectList, "合并之后的轮廓", false);

            List<List<OpenCvSharp.Rect>> rows = FindRows(mergedClosedRectList, mergedClosedRectListMat);

            Dictionary<List<OpenCvSharp.Rect>, List<OpenCvSharp.Rect>> newRowsMaps = new Dictionary<List<OpenCvSharp.Rect>, List<OpenCvSharp.Rect>>();
            foreach (var row in rows)
            {
                List<OpenCvSharp.Rect> newRow = new List<OpenCvSharp.Rect>();
                newRow.AddRange(row);

                // Extra passes start one pixel wider than mergeRate and widen by one pixel each
                // time.
                int _mergeRate = mergeRate + 1;
                int circleTime = 1;
                // With optionCount 4 and hBlockCount 3, a row must have at most 15 rectangles and
                // a count divisible by 5; a row of 16 is merged again. hBlockCount 0 turns off the
                // upper limit.
                while ((hBlockCount != 0 && newRow.Count > hBlockCount * (optionCount + 1) )|| newRow.Count % (optionCount + 1) != 0)
                {
                    // Merging can only lower the count, so a row that keeps failing (for example a
                    // single rectangle when optionCount + 1 > 1) ends here after ten extra passes.
                    if (circleTime > 10)
                    {
                        throw new Exception();
                    }

                    // Runs on a copy, because MergeClosedRect clears its input and the original
                    // row must remain available as the map key.
                    newRow = MergeClosedRect(newRow, _mergeRate);

                    _mergeRate++;
                    circleTime++;
                }

                newRowsMaps.Add(row, newRow);
            }

            // The removal matches each original list by reference. Replacing rows in the order
            // they were added to the map puts the merged rows back in their top-to-bottom order.
            foreach (var newRowsMap in newRowsMaps)
            {
                rows.Remove(newRowsMap.Key);
                rows.Add(newRowsMap.Value);
            }

            return rows;
        }



        /// <summary>
        /// 找到每行的轮廓
        /// </summary>
        /// <param name="rectlist"></param>
        /// <param name="mat"></param>
        /// <returns></returns>
        private static List<List<OpenCvSharp.Rect>> FindRows(List<OpenCvSharp.Rect> rectlist, Mat mat)
        {
            #region 一、腾出横线部分
            //腾出横线部分
            Mat heng = MatProssesor.ToHorizontalMat(mat);

            MatProssesor.DebugShowMat(heng, "heng", false);

            #endregion

            #region 二、找每一行的轮廓

            //找每一行的轮廓
            List<OpenCvSharp.Rect> rowRectList = MatProssesor.FindContours(heng);
            MatProssesor.DebugShowMat(heng, rowRectList, "heng rect", false);

            List<List<OpenCvSharp.Rect>> rows = new List<List<OpenCvSharp.Rect>>();
            // Each horizontal band found in the line image becomes one row. A rectangle joins a
            // band when its top-left corner is inside it, so a rectangle can fall into several
            // bands or into none.
            foreach (OpenCvSharp.Rect rowRect in rowRectList)
            {
                List<OpenCvSharp.Rect> row = new List<OpenCvSharp.Rect>();

                foreach (OpenCvSharp.Rect rect in rectlist)
                {
                    if (RectProssesor.PointInRect(rect.Location, rowRect))
                    {
                        row.Add(rect);
                    }
                }

                // Sorting by X lets the later steps treat position in the row as column order.
                row.Sort((a, b) => a.X - b.X);

                if (row.Count > 0)
                {
                    rows.Add(row);
                }
            }

            // Rows are ordered by the Y of their leftmost rectangle. Empty rows are not kept, so
            // a[0] always exists here.
            rows.Sort((a, b) => { OpenCvSharp.Rect rectA = a[0]; return rectA.Location.Y - b[0].Location.Y; });

            #endregion

            return rows;
        }
        
        /// <summary>
        /// 去除每行最左侧的题号长条
        /// </summary>
        private static List<List<OpenCvSharp.Rect>> RemoveQsNameRectList(List<List<OpenCvSharp.Rect>> rows, int optionCount)
        {
            foreach (var row in rows)
            {
                List<OpenCvSharp.Rect> qsNameRectList = new List<OpenCvSharp.Rect>();
                // Integer division: with optionCount 4, a row of 10 gives 2 blocks, so indices 0
                // and 5 are removed and 8 option rectangles remain.
                int rowBlockCount = row.Count / (optionCount + 1);
                for (int c = 0; c < rowBlockCount; c++)
                {
                    qsNameRectList.Add(row[c * (optionCount + 1)]);
                }

                // The strips are collected first so that removing them cannot shift the indices
                // being read; Remove deletes the first equal rectangle, and the row is changed in
                // place.
                qsNameRectList.ForEach(item => { row.Remove(item); });
            }

            return rows;
        }
        
        /// <summary>
        /// 去除题号后，每行的所有轮廓。此时每个轮廓都是一个选项
        /// 按一行一行的轮廓进行分析，如果某行的块数和选项数相同，那么就将它认为是一个题目块
        /// 否则，就按照间距切割成若干块
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="mat"></param>
        /// <param name="optionCount"></param>
        /// <returns></returns>
        private static List<List<OpenCvSharp.Rect>> FindRowBlock(List<List<OpenCvSharp.Rect>> rows, Mat mat, int optionCount)
        {
            List<List<List<OpenCvSharp.Rect>>> rowBlocks = new List<List<List<OpenCvSharp.Rect>>>();
            foreach (var row in rows)
            {
                List<List<OpenCvSharp.Rect>> blocks = new List<List<OpenCvSharp.Rect>>();
                // A row with exactly optionCount rectangles is taken as a single block with no gap
                // analysis.
                if (row.Count == optionCount)//如果合并后只有每个选项
                {
                    blocks.Add(row);
                    rowBlocks.Add(blocks);
                }
                else
                {
                    //①找每一行的轮廓的平均间距，跟小于平均间距的间距切割成小轮廓
                    //保证每个题目有独立游离在各个块中
                    //至于某道题跟多个小块混合在一起的情况忽略（以后的方法也可以屏蔽这种情况）
                    int totalSpace = 0;
                    int totalSpaceCount = 0;
                    // Only the gaps after indices 1 through Count-2 are counted. The gap between
                    // the first two rectangles is left out, which gives Count-2 gaps in all.
                    for (int c = 0; c < row.Count; c++)
                    {
                        if (c != 0 && c != row.Count - 1)
                        {
                            totalSpace += row[c + 1].X - (row[c].X + row[c].Width);
                            totalSpaceCount++;
                        }
                    }
                    // The division is done in integers before conversion to float, so it is
                    // truncated. With two or fewer rectangles, totalSpaceCount is zero and this
                    // throws DivideByZeroException.
                    float avgSpace = totalSpace / totalSpaceCount;

                    List<OpenCvSharp.Rect> block = new List<OpenCvSharp.Rect>();
                    // Example: 8 rectangles with gaps 5,5,5,30,5,5,5. The counted gaps sum to 55
                    // over 6, giving an average of 9, so the only split is after index 3, which
                    // yields two blocks of 4.
                    for (int j = 0; j < row.Count; j++)
                    {
                        block.Add(row[j]);
                        // The block is never closed after index 0, so the first rectangle always
                        // stays with the second; the last rectangle always closes the final block.
                        if (j != 0)
                        {
                            if (j == row.Count - 1)
                            {
                                blocks.Add(block);
                            }
                            else
                            {
                                int space = row[j + 1].X - (row[j].X + row[j].Width);
                                if (space > avgSpace)
                                {
                                    blocks.Add(block);

                                    block = new List<OpenCvSharp.Rect>();
                                }
                            }
                        }
                    }
                    rowBlocks.Add(blocks);
                }
            }


            List<List<OpenCvSharp.Rect>> rowBlocks2 = new List<List<OpenCvSharp.Rect>>();
            foreach (var rowBlock in rowBlocks)
            {
                List<OpenCvSharp.Rect> rowBlock2 = new List<OpenCvSharp.Rect>();
                foreach (var block in rowBlock)
                {
                    // Each group of option rectangles is combined by MergeRect into one rectangle,
                    // which gives one rectangle per block in each row, left to right.
                    rowBlock2.Add(RectProssesor.MergeRect(block));
                }

                rowBlocks2.Add(rowBlock2);
            }

            return rowBlocks2;
            
        }

        
        #region util

        /// <summary>
        /// 合并距离小于distancePixel的两个轮廓
        /// </summary>
        /// <param name="inRectList"></param>
        /// <param name="distancePixel"></param>
        /// <returns></returns>
        private static List<OpenCvSharp.Rect> MergeClosedRect(List<OpenCvSharp.Rect> inRectList, int distancePixel)
        {
            List<OpenCvSharp.Rect> outRectList = new List<OpenCvSharp.Rect>();

            // Recursive: each call takes the first rectangle as a seed, merges it with every
            // rectangle close to that seed, removes them all and recurses on what is left. The
            // input list is emptied, and recursion depth equals the number of output rectangles.
            if (inRectList.Count > 1)
            {
                List<OpenCvSharp.Rect> needMergeList = new List<OpenCvSharp.Rect>();
                needMergeList.Add(inRectList[0]);//单拎出第一个，先保证一定会添加一个轮廓进outRectList

                foreach (OpenCvSharp.Rect otherRect in inRectList)
                {
                    // Rect compares by value, so copies equal to the seed are not added here;
                    // RemoveAll still deletes them because the seed is in needMergeList.
                    if (otherRect != inRectList[0])
                    {
                        // Closeness is checked only against the seed, not against the growing
                        // merged rectangle, so chains such as A near B near C but A far from C
                        // need another pass.
                        if (RectsIsClosed(inRectList[0], otherRect, distancePixel))
                        {
                            needMergeList.Add(otherRect);
                        }
                    }
                }

                outRectList.Add(RectProssesor.MergeRect(needMergeList));

                inRectList.RemoveAll(item => needMergeList.Contains(item));

                outRectList.AddRange(MergeClosedRect(inRectList, distancePixel));


            }
            else if (inRectList.Count == 1)
            {
                outRectList.Add(inRectList[0]);
            }

            return outRectList;
        }

        /// <summary>
        /// 判断两个轮廓是否相邻
        /// </summary>
        private static Boolean RectsIsClosed(OpenCvSharp.Rect rectA, OpenCvSharp.Rect rectB, int distancePixel)
        {
            // Two rectangles count as close if they overlap or if DistanceLessThen holds for
            // distancePixel.
            if (RectProssesor.RectOverlap(rectA, rectB) || RectProssesor.DistanceLessThen(rectA, rectB, distancePixel))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 找到大块
        /// </summary>
        /// <param name="rowBlockRows">轮廓组</param>
        /// <param name="blockOrientation">块的组织方式，即块按行还是按照纵列依次排列</param>
        /// <param name="blockCount">块数量</param>
        /// <param name="qsCount">每个块的题数</param>
        /// <returns></returns>
        private static List<OpenCvSharp.Rect> FindBigBlock(List<List<OpenCvSharp.Rect>> rowBlockRows, int blockOrientation, int blockCount, int qsCount)
        {
            int allRowBlockCount = rowBlockRows.Sum(item => item.Count);

            if (allRowBlockCount <= blockCount)
            {
                List<OpenCvSharp.Rect> bigBlockListTmp = new List<OpenCvSharp.Rect>();
                rowBlockRows.ForEach(item =>
                {
                    bigBlockListTmp.AddRange(item);
                });

                return bigBlockListTmp;
            }



            List<OpenCvSharp.Rect> bigBlockList = new List<OpenCvSharp.Rect>();
            // blockOrientation 0 numbers blocks across each band of rows first; any other value
            // numbers them down the columns first.
            if (blockOrientation == 0)//横排，按行找块
            {
                // The number of blocks per row comes from the first row only.
                int blockCountRow = rowBlockRows[0].Count;
                blockCountRow = blockCountRow == 0 ? 1 : blockCountRow;//只有一题的情况
                for (int i = 0; i < blockCount; i++)
                {
                    List<OpenCvSharp.Rect> inRectList = new List<OpenCvSharp.Rect>();
                    for (int j = 0; j < qsCount; j++)
                    {
                        try
                        {
                            // Example: 3 blocks per row and qsCount 5. Block i=4 takes column 4 %
                            // 3 = 1 from rows 4 / 3 * 5 = 5 through 9. An index beyond a row or
                            // past the last row stops filling that block early.
                            inRectList.Add(rowBlockRows[i / blockCountRow * qsCount + j][i % blockCountRow]);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            break;
                        }
                    }

                    bigBlockList.Add(RectProssesor.MergeRect(inRectList));
                }

            }
            else//纵排，按列找块
            {                          
                // The rows are split into bands of qsCount; with 10 rows and qsCount 5 there are 2
                // bands.
                int blockCountRow = rowBlockRows.Count / qsCount;
                blockCountRow = blockCountRow == 0 ? 1 : blockCountRow;//只有一题的情况
                for (int i = 0; i < blockCount; i++)
                {
                    List<OpenCvSharp.Rect> inRectList = new List<OpenCvSharp.Rect>();
                    for (int j = 0; j < qsCount; j++)
                    {
                        try
                        {
                            // Example with 2 bands: block i=3 takes column 3 / 2 = 1 from band 3 %
                            // 2 = 1, rows 5 through 9, so blocks are numbered down one column
                            // before moving to the next.
                            inRectList.Add(rowBlockRows[i % blockCountRow * qsCount + j][i / blockCountRow]);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            break;
                        }

                    }

                    bigBlockList.Add(RectProssesor.MergeRect(inRectList));
                }
            }
            
            return bigBlockList;
        }

        /// <summary>
        /// 放大之后的大块
        /// </summary>
        private static List<OpenCvSharp.Rect> FindFinalBigBlockList(List<OpenCvSharp.Rect> bigBlockList, int zoonOutRate)
        {
            //由于将范围缩小时采用了加大轮廓范围的策略，故此在输出时应该将范围扩大，后输出和实际比较符合的范围。
            List<OpenCvSharp.Rect> outList = new List<OpenCvSharp.Rect>();
            foreach (OpenCvSharp.Rect bigBlock in bigBlockList)
            {
                // Every side moves out by zoonOutRate: with 2, (10,20,100,50) becomes
                // (8,18,104,54). Nothing here limits the result to the image, so a block at X=1
                // ends up at X=-1.
                outList.Add(new OpenCvSharp.Rect(bigBlock.X - zoonOutRate,bigBlock.Y - zoonOutRate, bigBlock.Width + zoonOutRate * 2, bigBlock.Height + zoonOutRate * 2));
            }

            return outList;
        }


        #endregion
        /// <summary>
        /// Static field initializers run before any static method of the class uses them, even
        /// though they are declared last.
        /// </summary>
        private static IMatProsessor MatProssesor = new MatProsessor();
        private static IRectProsessor RectProssesor = new RectProsessor();
    }
}
