/*
 * One link in a chain of result processors. For each page with a recognized page number it checks
 * the exam number, first reading the barcode from the card image when the recognizer reported
 * E_2001, then asks GlobalParams.ServerProxy whether the number is known. If the check passes, a
 * template barcode border is filled into exam numbers that lack one, and control goes to the next
 * processor; when there is none, a record is built here. Otherwise the card is returned as
 * Abnormal with ExamNoUnrecognized. GlobalParams.tmplDto must be loaded before ProcessResult runs.
 */
using System.Collections.Generic;
using System.Drawing;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;
using NLog;
using ZXing;
using System;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamNumberProcessor : IProcessor
    {
        /// <summary>
        /// Next link, set through SetNextProcessor; while it is null the chain ends here.
        /// </summary>
        private IProcessor nextProcessor;

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            // Forces a full garbage collection and waits for finalizers before any image file is
            // opened below.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // Starting false means a card on which no page passes the server check ends up
            // abnormal.
            bool isRecognizeSuc = false; // 准考证是否识别成功
            foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recognizeResult.RecognizeResults)
            {
                if (!keyValuePair.Value.paper_number.code.Equals(Constant.S_1001)) //识别到页码
                {
                    ExamNumber exam_number = keyValuePair.Value.exam_number;

                    if (exam_number != null && Constant.E_2001.Equals(exam_number.code))
                    {
                        /*识别异常的  ，由于切卡时找不到坐标位置，需再次重识别*/
                        List<PageDto> pageList = GlobalParams.tmplDto.Pages;
                        // Looks up the template page by the recognized page number; a page missing
                        // from the template or without a barcode area is skipped and keeps its
                        // failed exam number.
                        PageDto pageModel = pageList.Find((PageDto pageItem) =>
                        {
                            return pageItem.pageNo == keyValuePair.Value.paper_number.value;
                        });
                        if (pageModel == null || pageModel.Barcode == null)
                        {
                            continue;//涂黑卡获取不到坐标位置
                        }
                        RectangleF rect = pageModel.Barcode.Border.ToRect();
                        // Truncates the template border to whole pixels, so an X of 10.7 becomes
                        // 10.
                        Rectangle rectangle = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                        // The page's key in the result map is matched as a substring of the A-side
                        // path; when it is not found there, the B-side path is used.
                        string path = aCardPath.Contains(keyValuePair.Key) ? aCardPath : bCardPath;//根据页码的一致性
                        // Crops from the _ori copy, so scan1.png becomes scan1_ori.png; every
                        // ".png" in the path is replaced.
                        path = path.Replace(".png", "_ori.png");//切图使用原图
                        Bitmap image = GetPart(path, rectangle);                    
                        BarcodeReader barcodeReader = new BarcodeReader();
                        barcodeReader.Options.CharacterSet = "UTF-8";
                        var result = barcodeReader.Decode(image);
                        image.Dispose();
                        string studentNum = null;
                        // Expects text shaped like prefix?id#rest and keeps id, so "x?1234#y"
                        // gives 1234. A failed decode (null result) or text without '?' throws
                        // here and leaves studentNum null.
                        try
                        {
                            //二维码格式
                            string barcodeInfo = result.Text.Split(new char[] { '?' })[1];
                            studentNum = barcodeInfo.Split(new char[] { '#' })[0];
                        }
                        catch (Exception)
                        {
                            //读取异常 则准考证未识别到
                        }
                        if (studentNum != null)//存在二维码串则存值
                        {
                            // Replaces the module with a fresh success result so the check below
                            // sees status SUCCESS and the decoded value.
                            keyValuePair.Value.exam_number = new ExamNumber();
                            keyValuePair.Value.exam_number.code = Constant.S_2000;
                            keyValuePair.Value.exam_number.status = Constant.SUCCESS;
                            keyValuePair.Value.exam_number.msg = Constant.S_2000_MSG;
                            keyValuePair.Value.exam_number.value = studentNum;
                        }
                        else
                        {
                            // One unreadable barcode stops the loop, and the card is returned as
                            // abnormal.
                            isRecognizeSuc = false;
                            break;//未识别到准考证信息就保存
                        }
                    }

                    exam_number = keyValuePair.Value.exam_number;
                    if (exam_number != null
                        && exam_number.status == Constant.SUCCESS && exam_number.value != null) //识别准考证
                    {
                        try
                        {
                            // Only the exact string "true" counts. Any other answer leaves the
                            // flag as it was, so an earlier passing page keeps it true; an
                            // exception resets it and stops the loop.
                            var checkResult=GlobalParams.ServerProxy.CheckStudentId(exam_number.value);
                            if (checkResult.Equals("true"))
                            {
                                isRecognizeSuc = true;
                            }
                        }
                        catch (Exception)
                        {                                                    
                            isRecognizeSuc = false;
                            break;  //验证打印异常的卡时考生端数据库无考生数据
                        }
                        
                    }
                }
            }
            if (isRecognizeSuc)  // 准考证在白名单中
            {
                SetExamNoBarcodeArea(recognizeResult);
                if (GetNextProcessor() != null)
                {
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
                }
                else
                {
                    // 用识别结果路径覆盖切图路径（正反同时切图）
                    return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(),
                        (isAbnormal ? RecognizeStatus.Abnormal : RecognizeStatus.Recognized), AbnormalType.None);
                }
            }
            else   // 准考证不在白名单中， 这里判断的比较简单， 只要准考证模块没识别或者识别仅对，都会导致回收
            {
                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(),
                        RecognizeStatus.Abnormal, AbnormalType.ExamNoUnrecognized);
            }
        }

        /// <summary>
        /// Fills examNumberBorder from the template barcode border for each page that has an exam
        /// number value but a border X of 0, which is treated as unset.
        /// </summary>
        private void SetExamNoBarcodeArea(RecognizeResult recognizeResult)
        {
            foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recognizeResult.RecognizeResults)
            {
                if (!keyValuePair.Value.paper_number.code.Equals(Constant.S_1001)) //识别到页码
                {
                    ExamNumber exam_number = keyValuePair.Value.exam_number;

                    if (exam_number != null && exam_number.value != null)
                    {
                        if (exam_number.examNumberBorder.X==0)
                        {
                            int pageNo = keyValuePair.Value.paper_number.value;
                            PageDto pageModel = GlobalParams.tmplDto.Pages.Find((PageDto subItem) =>
                            {
                                return subItem.pageNo == pageNo;
                            });
                            if (pageModel != null && pageModel.Barcode != null)
                                keyValuePair.Value.exam_number.examNumberBorder = pageModel.Barcode.Border.ToRect();
                        }

                    }
                }
            }
        }

        public void SetNextProcessor(IProcessor processor)
        {
            nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return nextProcessor;
        }

        /// <summary>
        /// Crop a bitmap without memory reallocation (same as Bitmap.Image.Clone())
        /// </summary>
        /// <param name="pPath">原图</param>
        /// <param name="pRectangle">相对切图</param>
        /// <returns></returns>
        Bitmap GetPart(string pPath, Rectangle border)
        {
            // Loads the whole image, copies the border rectangle at 1:1 pixel scale into a new
            // bitmap of the border's size, then releases the source; the caller owns the returned
            // crop and must dispose it, as ProcessResult does after decoding.
            Image img = Image.FromFile(pPath);//memory 小 发现那个文件多一点
            // Clone the portion of the bitmap selected in a new smaller bitmap  
            Bitmap bmpCrop = new Bitmap(border.Width, border.Height);
            //从一个继承自Image类的对象中创建Graphics对象
            Graphics g = Graphics.FromImage(bmpCrop);
            Rectangle dstRect = new Rectangle(new Point(0, 0),
                           new Size(border.Width, border.Height));
            Rectangle srcRect = new Rectangle(new Point(border.X, border.Y),
                    new Size(border.Width, border.Height));
            g.DrawImage(img, dstRect, srcRect, GraphicsUnit.Pixel);
            img.Dispose();
            img = null;
            return bmpCrop;
        }
    }
}
