/*
 * Implements IWaitClient by ignoring progress and label text and never asking to stop, so
 * RecreateCache can run without a form, as in CreateNewCacheForDBFilling.
 */
namespace PeopleCounterFunctions
{
    // Класс-затычка для приведения к интерфейсу IWaitClient
    public class FakeWaitClient : IWaitClient
    {
        #region IWaitClient Members

        public virtual void SetPercentage(int percent)
        {
            return;
        }

        public virtual void SetLabelText(string text)
        {
            return;
        }

        public virtual bool GetIsStopWorking()
        {
            return false;
        }

        #endregion
    }
}
