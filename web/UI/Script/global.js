/* Portal page helpers called by the server code of Belbeto.Portal.BasePage
   (CloseWindow, OpenerReloadAndClose, ShowMessageAndClose register "closeWindow();"). */

/* Closes the current page: a pop-up window closes itself; a page shown in a frame of the portal
   (a dialog iframe) asks its parent to close the dialog (parent.closeDialog), else goes back. */
function closeWindow() {
    try {
        if (window.opener || window.history.length <= 1) {
            window.close();
            return;
        }
        if (window.parent && window.parent !== window && typeof window.parent.closeDialog === 'function') {
            window.parent.closeDialog(window);
            return;
        }
    } catch (e) { }
    window.close();
}
