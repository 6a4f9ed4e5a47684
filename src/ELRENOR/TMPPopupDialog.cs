/*
 * The project's question dialog (PopupList.dialogPopup), with TextMesh Pro texts: see BasePopupDialog.
 */
namespace ELRENOR
{
    public class TMPPopupDialog : BasePopupDialog
    {
    }
}
