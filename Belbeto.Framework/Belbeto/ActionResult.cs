/*
 * Result envelope for an operation. A new instance reports success: ErrCode NO_ERROR (0), Flag 0,
 * a default success message and no Content.
 */
namespace Belbeto
{
    public class ActionResult
    {
        public const int NO_ERROR = 0;

        public ActionResult()
        {
            this.ErrCode = NO_ERROR;
            this.Flag = 0;
            this.Msg = "操作成功。";
        }

        public int ErrCode { get; set; }

        public string Msg { get; set; }

        public object Content { get; set; }

        public int Flag { get; set; }
    }
}
