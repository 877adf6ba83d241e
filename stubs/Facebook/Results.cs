// Stand-in for the Facebook SDK's access token, result interfaces and delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>
    /// This AccessToken holds only the token string, user id and permissions, without the
    /// expiration and last refresh times that the SDK's AccessToken carries.
    /// </summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions) {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions);
        }

        internal static AccessToken current;

        public static AccessToken CurrentAccessToken {
            get {
                FB.ForgetIfPlayerReset();
                return current;
            }
            internal set { current = value; }
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        internal static FacebookResult Failed(string error) {
            FacebookResult result = new FacebookResult();
            result.Error = error;
            result.RawResult = string.Empty;
            return result;
        }

        internal static FacebookResult FromData(Dictionary<string, object> data) {
            FacebookResult result = new FacebookResult();
            result.ResultDictionary = data;
            result.RawResult = Facebook.MiniJSON.Json.Serialize(data);
            return result;
        }
    }
}
