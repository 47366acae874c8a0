/* JSON for the portal scripts: the browser's own window.JSON (JSON.parse / JSON.stringify) is used;
   this file only keeps the include of BasePage working. */
