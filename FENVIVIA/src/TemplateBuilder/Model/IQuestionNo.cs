/*
 * Gives callers one shared way to read an object's first question number.
 */
using FENVIVIA.TemplateBuilder.Model;

/// <summary>
/// 题号接口，所有有题号的对象需要实现 GetFirstQuestionNo
/// </summary>
namespace FENVIVIA.TemplateBuilder.Model
{
    interface IQuestionNo
    {
        int GetFirstQuestionNo();
    }
}
