using System;
using System.Collections;
using System.Collections.Generic;
using eDriven.Networking.Rpc;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;


#if UNITY_WEBPLAYER
using Debug = PriveLio.Dbg;
#endif

namespace PriveLio
{
    public class BMRestKit
    {

        public bool debugRequests = false;

        protected bool forceJsonResponse = false;

        protected eDriven.Networking.Rpc.HttpConnector _connector;

        public BMRestKit()
        {
            _connector = new HttpConnector();
            _connector.FaultHandler = new eDriven.Networking.Rpc.FaultHandler(DefaultNetErrorHandler);
            _connector.ResponseMode = ResponseMode.Raw;
            _connector.Timeout = 30.0f;
            _connector.LogCalls = true;
            _connector.MaxConcurrentRequests = 5;

        }

        protected Hashtable headers = new Hashtable();

        public void setBasicAuthInfo(string id, string pass)
        {
            string auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(id + ":" + pass));
            headers["Authorization"] = auth;
        }

        public void setContentType(string type)
        {
            headers["Content-Type"] = type;
        }

        public void setHeader(string key, string val)
        {
            headers[key] = val;
        }

        public enum HTTPVerb
        {
            GET,
            PUT,
            POST,
            DELETE
        }


        protected virtual void send(string path, HTTPVerb httpVerb, Dictionary<string, object> parameters, Action<object> onComplete)
        {
            StringBuilder paramSb = null;
            bool isToPostData = httpVerb != HTTPVerb.GET;
            if (parameters != null && parameters.Count > 0)
            {
                bool first = true;
                if (isToPostData)
                {
                    paramSb = new StringBuilder();
                    foreach (KeyValuePair<string, object> param in parameters)
                    {
                        paramSb.AppendFormat("{0}{1}={2}", first ? String.Empty : "&", UnityEngine.WWW.EscapeURL(param.Key), UnityEngine.WWW.EscapeURL(Convert.ToString(param.Value)));
                        first = false;
                    }
                }
                else
                {
                    paramSb = new StringBuilder(path);

                    if (path.Contains("?"))
                        first = false;
                    foreach (KeyValuePair<string, object> param in parameters)
                    {
                        if (param.Value is string)
                        {
                            paramSb.AppendFormat("{0}{1}={2}", first ? "?" : "&", UnityEngine.WWW.EscapeURL(param.Key), UnityEngine.WWW.EscapeURL(param.Value as string));
                            first = false;
                        }
                    }
                }


            }
            if (paramSb == null)
                paramSb = new StringBuilder(isToPostData ? String.Empty : path);

            if (debugRequests)
            {
                if (isToPostData)
                    Debug.Log("FB <<<<< POST] " + path + "?" + paramSb.ToString());
                else
                    Debug.Log("FB <<<<< GET] " + paramSb.ToString());
            }

            ResultHandler onResult = new eDriven.Networking.Rpc.ResultHandler((x) =>
            {
                var w = ((eDriven.Networking.Rpc.WWWDecorator)x);
                var responseText = w.www.text;

                if (debugRequests)
                {
                    Debug.Log("FB >>>>> " + path + " : " + UnityEngine.WWW.UnEscapeURL(responseText));
                }

                onComplete(responseText);
            });

            eDriven.Networking.Rpc.FaultHandler faultHandler = new eDriven.Networking.Rpc.FaultHandler((x) =>
            {
                var err = new UnityEngine.SocialPlatforms.Facebook.FBError();
                err.error = new UnityEngine.SocialPlatforms.Facebook.FBError.Data();
                err.error.message = (string)x;

                Debug.LogError(path + " : " + err.error.message);

                onComplete(err);
            });

            eDriven.Networking.Rpc.WebRequest req = null;
            if (isToPostData)
                req = new eDriven.Networking.Rpc.WebRequest("~/" + path, Encoding.UTF8.GetBytes(paramSb.ToString()), headers);
            else
                req = new eDriven.Networking.Rpc.WebRequest("~/" + paramSb.ToString(), headers);

            req.Method = httpVerb.ToString();
            _connector.Send(req, new eDriven.Networking.Rpc.Responder(onResult, faultHandler));

        }

        public void get(string path, Action<object> completionHandler)
        {
            get(path, null, completionHandler);
        }

        public void get(string path, Dictionary<string, object> parameters, Action<object> completionHandler)
        {
            send(path, HTTPVerb.GET, parameters, completionHandler);
        }

        public void post(string path, Action<object> completionHandler)
        {
            post(path, null, completionHandler);
        }

        public void post(string path, Dictionary<string, object> parameters, Action<object> completionHandler)
        {
            send(path, HTTPVerb.POST, parameters, completionHandler);
        }

        public void put(string path, Action<object> completionHandler)
        {
            put(path, null, completionHandler);
        }

        public void put(string path, Dictionary<string, object> parameters, Action<object> completionHandler)
        {
            send(path, HTTPVerb.PUT, parameters, completionHandler);
        }

        public void delete(string path, Dictionary<string, object> parameters, Action<object> completionHandler)
        {
            send(path, HTTPVerb.DELETE, parameters, completionHandler);
        }

        static void DefaultNetErrorHandler(object data)
        {
            Debug.LogError("DefaultNetErrorHandler : " + data);
        }
    }
}
