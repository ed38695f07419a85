/*
 * Loads a Request from an XML file path. It returns an empty Request when no path is given and
 * throws FileNotFoundException when the file does not exist.
 */
using System;

using Dalnelio.WebFillerLite.Contract;
using System.IO;
using Dalnelio.WebFillerLite.Utilities;

namespace Dalnelio.WebFillerLite.Logic
{
    public static class RequestManager
    {
        public static Request ProcessRequest(String pathToXml)
        {
            if (string.IsNullOrEmpty(pathToXml))
            {
                return new Request();
            }

            if (!File.Exists(pathToXml))
            {
                throw new FileNotFoundException();
            }

            return SerializationHelper.DeserializeFromFile<Request>(pathToXml);

        }
    }
}
