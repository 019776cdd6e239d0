/*
 * A step that links to a next step, takes items as objects and has lifecycle controls.
 */
namespace FENVIVIA.CardRecognizer.Util
{
    public interface IStep
    {
        void ConnectTo(IStep nextStep);
        void Add(object obj);
        void Reset();
        void Restart();
        void Destroy();
        void ReduceOne();
    }
}
