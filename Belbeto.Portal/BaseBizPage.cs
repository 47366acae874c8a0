/*
 * Business page base that takes its page styles from the shared RegisterPageStyle extension.
 */
namespace Belbeto.Portal
{
    public class BaseBizPage : BaseBusinessPage
    {
        protected override void RegisterStyle()
        {
            this.RegisterPageStyle();
        }
    }
}
