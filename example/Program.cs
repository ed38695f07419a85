/*
 * Loads a request from the XML file named by the first argument and shows the HTML file named by
 * the second in a WebBrowser. Once the page has loaded, it fills the page's inputs from the
 * request, prints them, applies any mappingpath=value overrides and copies the inputs back into
 * the request. Closing the form then ends Application.Run.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Dalnelio.WebFillerLite.Contract;
using Dalnelio.WebFillerLite.Logic;

namespace Dalnelio.WebFillerLite.Example
{
    // Usage: Example.exe request.xml page.html [mappingpath=value ...]
    static class Program
    {
        /// <summary>
        /// WinForms' WebBrowser control must run on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Request request = RequestManager.ProcessRequest(args[0]);
            Form form = new Form();
            WebBrowser browser = new WebBrowser();
            form.Controls.Add(browser);
            browser.DocumentCompleted += delegate
            {
                HtmlDocument document = browser.Document;
                FieldMappings.PopulateFormValues(document, request);
                foreach (HtmlElement element in document.GetElementsByTagName("input"))
                {
                    // Each input is printed with its populated values, before that input's
                    // overrides are applied.
                    Console.WriteLine("filled {0}: value '{1}', checked '{2}'", element.GetAttribute("mappingpath"), element.GetAttribute("value"), element.GetAttribute("checked"));
                    for (int i = 2; i < args.Length; i++)
                    {
                        // The split is at the last '=', so a path may contain '=' and a value may
                        // not: 'a==b=c' sets path 'a==b' to 'c'.
                        int split = args[i].LastIndexOf('=');
                        if (args[i].Substring(0, split) == element.GetAttribute("mappingpath"))
                        {
                            element.SetAttribute("value", args[i].Substring(split + 1));
                        }
                    }
                }
                // These calls come after the overrides, so the overridden values reach the
                // request.
                FieldMappings.UpdateReference(document, request);
                FieldMappings.UpdateFormValues(document, request);
                Console.WriteLine("request ClientReference: {0}", request.ClientReference);
                form.Close();
            };
            form.Load += delegate
            {
                browser.DocumentText = File.ReadAllText(args[1]);
            };
            Application.Run(form);
        }
    }
}
