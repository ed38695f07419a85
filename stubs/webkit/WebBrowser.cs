// Stand-in for the web engine behind WinForms' WebBrowser under Mono, which has none here.
// With MONO_BROWSER_ENGINE=webkit Mono loads this assembly and casts Mono.WebKit.WebBrowser to
// IWebBrowser; a RealProxy answers the few members WinForms calls for DocumentText and
// HtmlDocument (the page's start tags as a flat list of elements) and returns defaults for the rest.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Services;
using System.Text.RegularExpressions;
using Mono.WebBrowser;

namespace Mono.WebKit
{
    [Engine]
    public class WebBrowser : ContextBoundObject
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    class EngineAttribute : ProxyAttribute
    {
        public override MarshalByRefObject CreateInstance(Type serverType)
        {
            return (MarshalByRefObject)new Node("#document").GetTransparentProxy();
        }
    }

    class Node : RealProxy, IRemotingTypeInfo
    {
        String tag;
        Dictionary<String, String> attributes = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        List<object> elements = new List<object>();
        LoadFinishedEventHandler loadFinished;

        public Node(String tag) : base(typeof(WebBrowser))
        {
            this.tag = tag;
        }

        public String TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        public override IMessage Invoke(IMessage message)
        {
            if (message is IConstructionCallMessage)
            {
                return EnterpriseServicesHelper.CreateConstructionReturnMessage((IConstructionCallMessage)message, (MarshalByRefObject)GetTransparentProxy());
            }
            IMethodCallMessage call = (IMethodCallMessage)message;
            object[] args = call.InArgs;
            Type type = ((MethodInfo)call.MethodBase).ReturnType;
            object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            switch (call.MethodName)
            {
                case "Load":
                    result = true;
                    break;
                case "add_LoadFinished":
                    loadFinished += (LoadFinishedEventHandler)args[0];
                    break;
                case "get_Document":
                case "get_DocumentElement":
                    result = GetTransparentProxy();
                    break;
                case "set_OuterHTML":
                    elements.Clear();
                    // Unlike a real engine, this builds no tree, runs no script and decodes no
                    // entities. Every start tag becomes an element, even one inside a comment or
                    // script, and each attribute keeps its text as written.
                    foreach (Match tagMatch in Regex.Matches((String)args[0], @"<(\w+)([^>]*)>"))
                    {
                        Node element = new Node(tagMatch.Groups[1].Value);
                        foreach (Match attribute in Regex.Matches(tagMatch.Groups[2].Value, @"([\w-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?"))
                        {
                            element.attributes[attribute.Groups[1].Value] = attribute.Groups[2].Value + attribute.Groups[3].Value + attribute.Groups[4].Value;
                        }
                        elements.Add(element.GetTransparentProxy());
                    }
                    if (loadFinished != null)
                    {
                        loadFinished(GetTransparentProxy(), new LoadFinishedEventArgs("about:blank"));
                    }
                    break;
                case "GetElementsByTagName":
                    Node collection = new Node(null);
                    // Only this node's own flat list is searched, so on an element node this finds
                    // nothing. A real DOM would search that element's descendants.
                    collection.elements = elements.FindAll(e => String.Equals(((Node)RemotingServices.GetRealProxy(e)).tag, (String)args[0], StringComparison.OrdinalIgnoreCase));
                    result = collection.GetTransparentProxy();
                    break;
                case "GetEnumerator":
                    result = elements.GetEnumerator();
                    break;
                case "GetAttribute":
                    attributes.TryGetValue((String)args[0], out String value);
                    result = value ?? "";
                    break;
                case "SetAttribute":
                    attributes[(String)args[0]] = (String)args[1];
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
