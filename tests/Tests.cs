/*
 * Runs xUnit tests that load HTML fragments into a WinForms WebBrowser and check how
 * RequestManager, RequestEvaluator and FieldMappings read requests, evaluate mapping expressions
 * and move values between inputs and a Request. Each test builds its own document through Show and
 * picks inputs with Input.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

using Dalnelio.WebFillerLite.Contract;
using Dalnelio.WebFillerLite.Logic;

namespace Dalnelio.WebFillerLite.Tests
{
    public class Tests
    {
        /// <summary>
        /// The fragment is wrapped in a form, and Document is read at once without waiting for
        /// DocumentCompleted. This relies on the engine having parsed the text by the time
        /// DocumentText returns.
        /// </summary>
        static HtmlDocument Show(string html)
        {
            WebBrowser browser = new WebBrowser();
            browser.DocumentText = "<html><body><form>" + html + "</form></body></html>";
            return browser.Document;
        }

        static HtmlElement Input(HtmlDocument document, int index)
        {
            // The index counts only input elements, in document order.
            return document.GetElementsByTagName("input")[index];
        }

        [Fact]
        public void ProcessRequestReadsTheFileAndChecksThePath()
        {
            // GetTempFileName creates the file, so it exists until the Delete below.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<Request><ClientReference>REF-1</ClientReference></Request>");
            Assert.Equal("REF-1", RequestManager.ProcessRequest(path).ClientReference);
            // An empty path is expected to give a Request whose ClientReference is null, not an
            // exception.
            Assert.Null(RequestManager.ProcessRequest("").ClientReference);
            File.Delete(path);
            Assert.Throws<FileNotFoundException>(() => RequestManager.ProcessRequest(path));
        }

        [Fact]
        public void EvaluateCompilesTheExpressionOrReturnsNull()
        {
            // "REF-1".Length is 5. A property the Request lacks is expected to give null rather
            // than throw.
            Request request = new Request { ClientReference = "REF-1" };
            Assert.Equal(5, RequestEvaluator.Evaluate(request, "request.ClientReference.Length"));
            Assert.Null(RequestEvaluator.Evaluate(request, "request.NoSuchProperty"));
        }

        [Fact]
        public void PopulateFormValuesFillsValuesAndChecksAndRecordsAFailedMapping()
        {
            // Input 0 maps to a missing property, input 1 is text, input 2 a checkbox and input 3
            // a radio. The failing mapping must not stop the others from being filled.
            HtmlDocument document = Show("<input mappingpath='NoSuchProperty'><input type='text' mappingpath='ClientReference'>"
                + "<input type='checkbox' mappingpath='request.ClientReference != null'><input type='radio' mappingpath='request.ClientReference == null'>");
            FieldMappings.PopulateFormValues(document, new Request { ClientReference = "REF-1" });
            Assert.Equal("REF-1", Input(document, 1).GetAttribute("value"));
            // A text input gets no checked attribute, which GetAttribute reports as "".
            Assert.Equal("", Input(document, 1).GetAttribute("checked"));
            Assert.Equal("true", Input(document, 2).GetAttribute("checked"));
            Assert.Equal("false", Input(document, 3).GetAttribute("checked"));
            FieldMappings.PopulateFormValues(document, new Request());
            // A null ClientReference empties the value left by the first call.
            Assert.Equal("", Input(document, 1).GetAttribute("value"));
        }

        [Fact]
        public void UpdateFormValuesWritesAChangedFieldOncePerMapping()
        {
            // Both inputs share one mapping, and the first one's value, REF-2, is the one expected
            // each time.
            HtmlDocument document = Show("<input mappingpath='ClientReference' value='REF-2'><input mappingpath='ClientReference' value='REF-3'>");
            Request request = new Request { ClientReference = "REF-1" };
            FieldMappings.UpdateFormValues(document, request);
            Assert.Equal("REF-2", request.ClientReference);
            request.ClientReference = null;
            FieldMappings.UpdateFormValues(document, request);
            Assert.Equal("REF-2", request.ClientReference);
        }

        [Fact]
        public void UpdateReferenceCopiesTheFieldUnlessItIsEmpty()
        {
            Request request = new Request { ClientReference = "REF-1" };
            // An empty field leaves the request's reference unchanged, and a non-empty field
            // replaces it.
            FieldMappings.UpdateReference(Show("<input mappingpath='ClientReference' value=''>"), request);
            Assert.Equal("REF-1", request.ClientReference);
            FieldMappings.UpdateReference(Show("<input mappingpath='ClientReference' value='REF-2'>"), request);
            Assert.Equal("REF-2", request.ClientReference);
        }
    }
}
