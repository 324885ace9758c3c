/*
 * Implements IWebRequestCreate so that each request it creates for a URI is a ZHttpWebRequest.
 */
using System;
using System.Net;

namespace ZenroLin.Mobile.Core.WebCompression
{
    internal class ZHttpWebRequestCreate : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return new ZHttpWebRequest(uri);
        }
    }
}
