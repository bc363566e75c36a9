/*
 * Checks that a displayed BetterWebBrowser reports no document, selection or unmanaged document,
 * both initially and after a blank navigation, and that its event args return the same event
 * object they were built with.
 */
using System.Windows.Forms;
using Cytera.Mesa.Gui.Controls;
using Xunit;

namespace Cytera.Mesa.Tests
{
    public class WebBrowserTests
    {
        private class EventObject : mshtml.IHTMLEventObj
        {
        }

        [Fact]
        public void BrowserWithoutDocumentHasNoDocumentAndNoSelection()
        {
            var browser = new BetterWebBrowser();
            using (StripTests.Show(browser, 300, 200))
            {
                Assert.False(browser.HasDocument);
                Assert.Null(browser.SelectedText);
                Assert.Null(browser.UnmanagedDocument);

                browser.NavigateBlank();
                // Pumps pending window messages so the blank navigation can be processed before
                // the assertions run.
                Application.DoEvents();
                Assert.False(browser.HasDocument);
                Assert.Null(browser.SelectedText);
            }

            var eventObject = new EventObject();
            Assert.Same(eventObject, new BetterWebBrowserEventArgs(eventObject).HTMLEventObj);
        }
    }
}
