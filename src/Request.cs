/*
 * Holds the request data that mapped form fields read and write.
 */
using System;

namespace Dalnelio.WebFillerLite.Contract
{
    public class Request
    {
        public String ClientReference { get; set; }
    }
}
