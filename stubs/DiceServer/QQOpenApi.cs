// Stand-in for the QQ open web API that QQGameOpenAPI asks over HTTP (qqgame_get_user_info.php,
// qqgame_blue_vip_info.php, with openid, openkey and pid in the query). It answers on
// 127.0.0.1 from its own users, kept in memory: an openid is met the first time with the openkey
// the hall gave it, and a later request with another key is refused (ret 1002). A new user is a
// yearly blue VIP of level 1 for a year (not super); blue_vip_level is 0 for a user who is not a
// yearly blue VIP, as the client's comment on it says.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DiceServer
{
    public class QQOpenApi
    {
        private class User
        {
            public string OpenKey;
            public int VipLevel;
            public long VipValidTime;
            public long YearVipValidTime;
            public long SuperVipValidTime;
            public long ExpandVipValidTime;
        }

        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private HttpListener listener;

        public int Port { get; private set; }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener?.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                string text = Answer(path.Substring(path.LastIndexOf('/') + 1), context.Request.QueryString["openid"], context.Request.QueryString["openkey"]);
                byte[] body = Encoding.UTF8.GetBytes(text ?? string.Empty);
                context.Response.StatusCode = text == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                // No connection is kept: a client must not reuse one after the stand-in stopped.
                context.Response.KeepAlive = false;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string Answer(string page, string openId, string openKey)
        {
            if (page != "qqgame_get_user_info.php" && page != "qqgame_blue_vip_info.php")
            {
                return null;
            }
            if (string.IsNullOrEmpty(openId) || string.IsNullOrEmpty(openKey))
            {
                return "{\"ret\":1001,\"msg\":\"openid and openkey are needed\"}";
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            User user;
            lock (users)
            {
                if (!users.TryGetValue(openId, out user))
                {
                    user = new User { OpenKey = openKey, VipLevel = 1, VipValidTime = now + 365 * 24 * 3600, YearVipValidTime = now + 365 * 24 * 3600 };
                    users[openId] = user;
                }
            }
            if (user.OpenKey != openKey)
            {
                return "{\"ret\":1002,\"msg\":\"openkey is not valid\"}";
            }
            if (page == "qqgame_blue_vip_info.php")
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "{{\"ret\":0,\"msg\":\"\",\"server_time\":{0},\"vip_valid_time\":{1},\"year_vip_valid_time\":{2},\"super_vip_valid_time\":{3},\"expand_vip_valid_time\":{4}}}",
                    now, user.VipValidTime, user.YearVipValidTime, user.SuperVipValidTime, user.ExpandVipValidTime);
            }
            bool vip = user.VipValidTime > now;
            bool year = vip && user.YearVipValidTime > now;
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"ret\":0,\"msg\":\"\",\"nickname\":\"{0}\",\"is_blue_vip\":{1},\"is_blue_year_vip\":{2},\"is_super_blue_vip\":{3},\"blue_vip_level\":{4}}}",
                openId.Replace("\\", "\\\\").Replace("\"", "\\\""), Bool(vip), Bool(year), Bool(vip && user.SuperVipValidTime > now), year ? user.VipLevel : 0);
        }

        private static string Bool(bool value)
        {
            return value ? "true" : "false";
        }
    }
}
