using System;
using LoginServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// "Login": the account form. Its serverURL points at the sign-in stand-in, started here on the
    /// loopback address with the start's accounts file (settings: loginPort, accountsFile). Login
    /// loads "Main" in the background and SceneFadeInOut lets it in once the account is accepted.
    /// </summary>
    public static class LoginScene
    {
        private static SignInServer server;

        /// <summary>The sign-in stand-in's address (starts it when needed).</summary>
        public static string ServerUrl
        {
            get
            {
                if (server == null)
                {
                    StartSettings s = Boot.Settings ?? StartSettings.Load();
                    server = new SignInServer(s.loginPort, s.FullAccountsFile);
                }
                return server.Url;
            }
        }

        public static void StopServer()
        {
            if (server != null)
            {
                server.Dispose();
                server = null;
            }
        }

        public static void Build()
        {
            string url = ServerUrl;

            GameObject init = Kit.Root("LoadingInitializer");
            init.AddComponent<LoadingInitializer>();

            GameObject events = Kit.Root("EventSystem");
            events.AddComponent<EventSystem>();

            GameObject fade = Kit.Root("SceneFadeInOut");
            fade.AddComponent<SceneFadeInOut>();

            GameObject canvas = Kit.Root("Canvas");
            canvas.AddComponent<Canvas>();
            Login login = Kit.Child<Login>(canvas, "Login");
            Kit.Wire(login, "serverURL", url);
            // The form top to bottom: mail, pass, start button (Tab walks down it).
            InputField mail = Kit.Child<InputField>(login.gameObject, "mail");
            mail.transform.localPosition = new Vector3(0, 60, 0);
            Kit.Wire(login, "mail", mail);
            Kit.Wire(login, "pass", Kit.Child<InputField>(login.gameObject, "pass"));
            // The editor wired the start button to TryToLogin.
            Button start = Kit.Child<Button>(login.gameObject, "startButton");
            start.transform.localPosition = new Vector3(0, -60, 0);
            start.onClick.AddListener(login.TryToLogin);
            Kit.Wire(login, "startButton", start);

            init.SetActive(true);
            events.SetActive(true);
            fade.SetActive(true);
            canvas.SetActive(true);
        }
    }
}
