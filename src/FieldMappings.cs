/*
 * Moves values between the input elements of a hosted web page and a Request object, matching each
 * element through its mappingpath attribute. PopulateFormValues writes request values into the
 * page, while UpdateFormValues and UpdateReference read the page back into the request. Reads of
 * the request go through GetPropertyValue, which sends plain paths to ReflectionHelper and paths
 * containing operator characters or .ToString to RequestEvaluator, and turns the result into a
 * string. Writes back to the request go through ReflectionHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Dalnelio.WebFillerLite.Contract;
using Dalnelio.WebFillerLite.Utilities;

using Leap.Diagnostics;
using Dalnelio.OnlineServices.Utilities;

namespace Dalnelio.WebFillerLite.Logic
{
    public static class FieldMappings
    {
        /// <summary>
        /// Copies only the ClientReference field back into the request. Empty values are ignored,
        /// so a blank field never clears an existing reference, and if several inputs carry this
        /// mapping the last non-empty one wins.
        /// </summary>
        public static void UpdateReference(HtmlDocument document, Request request)
        {
            Trace.WriteLine("FieldMappings.UpdateReference", TraceCategories.MethodEntry);

            // first update the request from the form
            HtmlElementCollection inputList = document.GetElementsByTagName("input");

            String mapping;
            String fieldValue;

            foreach (HtmlElement element in inputList)
            {
                mapping = element.GetAttribute("mappingpath");
                if (mapping == "ClientReference")
                {
                    fieldValue = element.GetAttribute("value");

                    if (request.ClientReference != fieldValue && !string.IsNullOrEmpty(fieldValue))
                        request.ClientReference = fieldValue;
                }
            }
        }

        public static void PopulateFormValues(HtmlDocument document, Request request)
        {
            Trace.WriteLine("FieldMappings.PopulateFormValues()", TraceCategories.MethodEntry);

            int mappedFields = 0;

            HtmlElementCollection inputList = document.GetElementsByTagName("input");

            String mapping;
            string propertyValue;
            string fieldType;

            foreach (HtmlElement element in inputList)
            {
                // get the input element mapping path  
                mapping = element.GetAttribute("mappingpath");

                // Inputs without a mappingpath are left untouched; mappedFields counts attempts,
                // so a field that then fails in the catch is still counted.
                if (!string.IsNullOrEmpty(mapping))
                {
                    try
                    {
                        mappedFields++;

                        // fill the form field 
                        propertyValue = GetPropertyValue(request, mapping);
                        fieldType = element.GetAttribute("type").ToLower();
                        // For checkboxes and radios the formatted value goes into the checked
                        // attribute instead of value.
                        if (fieldType == "checkbox" || fieldType == "radio")
                        {
                            element.SetAttribute("checked", propertyValue);
                        }
                        else
                        {
                            element.SetAttribute("value", propertyValue);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one field is recorded with its mapping path and the loop
                        // moves on to the next input.
                        ExceptionWriter.Record(e, string.Format("\nMapping: {0}", mapping));
                    }
                }
            }

            Trace.WriteLine(string.Format("Finished Mapping {0} fields", mappedFields), TraceCategories.Trace);
            Trace.WriteLine("FieldMappings.PopulateFormValues()", TraceCategories.MethodExit);
        
        }

        /// <summary>
        /// Reads each mapped input and writes it into the request only when its text differs from
        /// the current formatted property value.
        /// </summary>
        public static void UpdateFormValues(HtmlDocument document, Request request)
        {
            // make sure we don't update the same property twice - useful for checkbox lists,
            // or if the value is in multiple places on the page
            List<string> updatedFields = new List<string>();

            HtmlElementCollection inputList = document.GetElementsByTagName("input");

            String mapping;
            object fieldvalue = null;
            string fieldType;

            foreach (HtmlElement element in inputList)
            {
                // get the input element mapping path  
                mapping = element.GetAttribute("mappingpath");

                // now map to the request object
                if (!string.IsNullOrEmpty(mapping) && !updatedFields.Contains(mapping))
                {
                    try
                    {

                        // get the updated field value
                        fieldType = element.GetAttribute("type").ToLower();
                        if (fieldType == "checkbox" || fieldType == "radio")
                        {
                            fieldvalue = element.GetAttribute("checked");
                        }
                        else
                        {
                            fieldvalue = element.GetAttribute("value");
                        }

                        
                        // if the value has changed, then process
                        string propertyValue = GetPropertyValue(request, mapping);
                        // This is a string comparison against GetPropertyValue's formatting, so a
                        // date, for example, must match the ToShortDateString output to count as
                        // unchanged.
                        if (propertyValue != (fieldvalue.ToString()))
                        {
                            // update the request object
                            ReflectionHelper.SetPropertyValue(request, mapping, fieldvalue);
                            // Only written mappings are recorded, so an element whose value
                            // matched does not stop a later element with the same path from being
                            // written. Once one is written, later duplicates are skipped: with two
                            // checkboxes on path X, if the first differs it is written and the
                            // second is ignored.
                            updatedFields.Add(mapping);

                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionWriter.Record(e, string.Format("\nMapping: {0}", mapping));
                    }
                }
            }

        }

        /// <summary>
        /// Resolves a mapping path to text. A path containing any of = &gt; &lt; ! + - * / or the
        /// text .ToString is treated as a C# expression and compiled, e.g. "request.Amount &gt; 0".
        /// Anything else, such as "ClientReference", is read by reflection.
        /// </summary>
        private static String GetPropertyValue(Request request, String property)
        {
            object propertyValue;
            if (property.IndexOfAny(new Char[] { '=', '>', '<', '!', '+', '-', '*','/' }) > -1 
                || property.Contains(".ToString"))
            {
                propertyValue = RequestEvaluator.Evaluate(request, property);
            }
            else
            {
                propertyValue = ReflectionHelper.GetPropertyValue(request, property);
            }

            // Null becomes an empty string. Booleans become lower-case "true" or "false", dates
            // use the current culture's short date and ints use ToString. Any other type comes
            // back only if it is already a string; otherwise the as-cast gives null.
            if (propertyValue == null)
                return string.Empty;
            else if (propertyValue.GetType() == typeof(Boolean))
            {
                bool fieldvalue = (Boolean)propertyValue;

                if (!fieldvalue)
                {
                    return "false";
                }
                else
                {
                    return "true";
                }
            }
            else if (propertyValue.GetType() == typeof(DateTime))
                return ((DateTime)propertyValue).ToShortDateString();
            else if (propertyValue.GetType() == typeof(int))
                return propertyValue.ToString();
            else 
                return propertyValue as string;
        }


    }
}
