namespace FENVIVIA.MainApp.Testlet
{
    /// <summary>
    /// Shared labels, status suffixes and messages for the question-group drawing screens. Fields
    /// are static and not readonly, so any code can reassign them at runtime.
    /// </summary>
    public abstract class Constent
    {
        /// <summary>
        /// 题组
        /// </summary>
        public static string QUIZ_GROUP = "题组";
        /// <summary>
        /// 试题
        /// </summary>
        public static string QUIZ = "试题";
        /// <summary>
        /// 区域
        /// </summary>
        public static string AREA = "区域";
        /// <summary>
        /// 已设留痕区域状态
        /// </summary>
        public static string MARKED = "_已设留痕区";
        /// <summary>
        /// 未设留痕区域状态
        /// </summary>
        public static string UNMARKED = "_添加留痕区";
        /// <summary>
        /// 当前试题留痕区域标记分隔符
        /// </summary>
        public static string SPLIT_SIGN = "、";
        /// <summary>
        /// 正面提示语
        /// </summary>
        public static string FRONT_PAGE = "正面";
        /// <summary>
        /// 反面提示语
        /// </summary>
        public static string BACK_PAGE = "反面";
        /// <summary>
        /// 页码第几张
        /// </summary>
        public static string NO = "第";
        /// <summary>
        /// 页码页面张数
        /// </summary>
        public static string PAGE = "张";
        /// <summary>
        /// 没有画分区域
        /// </summary>
        public static string ERROR_MESSAGE_1 = "题组{0}没有画分区域!";
        /// <summary>
        /// 同一题组不可以隔页画区域
        /// </summary>
        public static string ERROR_MESSAGE_2 = "题组{0} : 同一题组,不可以隔页画区域!";
        /// <summary>
        /// 题组保存失败，请重新保存题组!
        /// </summary>
        public static string ERROR_MESSAGE_3 = "题组保存失败，请重新保存题组!";
        /// <summary>
        /// 当前学科已经开始阅卷，无法保存题组信息!
        /// </summary>
        public static string ERROR_MESSAGE_4 = "当前学科已经开始阅卷，无法保存题组信息!";
        /// <summary>
        /// 如果继续上一步，则添加的内容均无效，是否继续？
        /// </summary>
        public static string ERROR_MESSAGE_5 = "如果继续上一步，则添加的内容均无效，是否继续？";
        /// <summary>
        /// 如果继续退出，则添加的内容均无效，是否继续？
        /// </summary>
        public static string ERROR_MESSAGE_6 = "如果继续退出，则添加的内容均无效，是否继续？";
        /// <summary>
        /// 缺少留痕区域
        /// </summary>
        public static string ERROR_MESSAGE_7 = "题组[{0}]试题[{1}]缺少留痕区域!";
        /// <summary>
        /// 留痕区域不在题组区域内 
        /// </summary>
        public static string ERROR_MESSAGE_8 = "题组[{0}]试题[{1}]的留痕区域不在题组区域内，请调整！";
        /// <summary>
        /// 题组生成成功
        /// </summary>
        public static string SUCCESS_MESSAGE_1 = "生成题组成功!";
        /// <summary>
        /// 请登录考一考安排阅卷教师
        /// </summary>
        public static string SUCCESS_MESSAGE_2 = "请登录考一考安排阅卷教师";
        /// <summary>
        /// 考一考连接
        /// </summary>
        public static string SUCCESS_MESSAGE_3 = "http://www.exam-portal.example/";
        /// <summary>
        /// 题组坐标保存成功！
        /// </summary>
        public static string SUCCESS_MESSAGE_4 = "题组坐标保存成功！";
        /// <summary>
        /// 还原成修改前
        /// </summary>
        public static string RETURN_PRE_CONFERM_MESSAGE = "当前内容已修改,是否保存?";
        /// <summary>
        /// 转换的比例
        /// </summary>
        public static float CONVERT_RATE = 3.125F;

        /// <summary>
        /// 绘制区域
        /// </summary>
        public enum ActionType { Select, DrawCoord, DrawMark };

        /// <summary>
        /// 关闭题组弹出框的发送者
        /// </summary>
        public enum CloseSender { PreBtn, CloseBtn, NOWOLRD };
    }
}
