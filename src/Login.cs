/*
 * Runs a login screen. It restores saved credentials, moves focus between fields with Tab, and on
 * Enter or a button press posts the email and a hashed password to serverURL. The main scene loads
 * in the background from Start but is not activated. A successful reply stores the returned text
 * as userID, saves the credentials and starts the scene fade. Each failure shows an error and
 * re-enables the start button.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Login : MonoBehaviour
{
    [SerializeField] private InputField mail = null;
    [SerializeField] private InputField pass = null;

    [SerializeField] private Text errorMessage = null;
    [SerializeField] private Text version = null;

    [SerializeField] private Button startButton = null;

    [SerializeField] private string serverURL = null;

    /// <summary>
    /// These are static so the user ID and the pending scene load stay reachable after this scene
    /// is gone.
    /// </summary>
    public static string userID = null;
    public static AsyncOperation asyncLoading = null;

    private EventSystem system;

    void Start()
    {
        // Low priority limits the frame time that the background scene load takes, which keeps
        // typing responsive.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        version.text = "Version " + ProjectInfo.Version;
        StartCoroutine(LoadMainScene());

        InputField selectedInput = null;
        system = EventSystem.current;

        if (StreamedSaves.HasKey("mail"))
        {
            mail.text = StreamedSaves.Get<string>("mail");
            selectedInput = pass;

            if (StreamedSaves.HasKey("pass"))
            {
                pass.text = StreamedSaves.Get<string>("pass");
            }
        }
        else
        {
            selectedInput = mail;
        }

        // The simulated click activates the field for typing rather than only selecting it. With a
        // saved email, focus goes straight to the password field.
        selectedInput.OnPointerClick(new PointerEventData(system));
        system.SetSelectedGameObject(selectedInput.gameObject, new BaseEventData(system));
    }

    IEnumerator LoadMainScene()
    {
        asyncLoading = SceneManager.LoadSceneAsync("Main");
        // With activation off, the load stops short of done, so this yield waits until other code
        // sets allowSceneActivation.
        asyncLoading.allowSceneActivation = false;
        yield return asyncLoading;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Selectable next;

            if (system.currentSelectedGameObject == null)
            {
                next = mail.GetComponent<Selectable>();
            }
            else
            {
                // Tab follows the down navigation of the current selectable. Reaching the end
                // (null) wraps back to the email field.
                next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
            }

            if (next != null)
            {
                InputField inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                {
                    inputfield.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
            else
            {
                mail.OnPointerClick(new PointerEventData(system));
                system.SetSelectedGameObject(mail.gameObject, new BaseEventData(system));
            }
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            TryToLogin();
        }
    }

    public void TryToLogin()
    {
        errorMessage.text = string.Empty;
        // The button stays disabled while the request is pending, and each failure path turns it
        // back on.
        startButton.interactable = false;
        try
        {
            StartCoroutine(LoginCoroutine());
        }
        catch (UnityException e)
        {
            errorMessage.text = "Sorry, but something went wrong...\nPlease, try again later.";
            startButton.interactable = true;
        }
    }

    IEnumerator LoginCoroutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("mail", mail.text.ToLower());
        // X2 produces uppercase hex, so ToLower sends the digest in lowercase; the email is
        // lowercased too.
        string passHash = GetHashString(pass.text).ToLower();
        form.AddField("pass", passHash);

        WWW www = new WWW(serverURL, form);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // A body of exactly "error" means rejected credentials. Any other body is taken as the
            // user ID.
            if (www.text != "error")
            {
                AudioController.StopAll(0.6f);
                StreamedSaves.Set<string>("mail", mail.text);
                StreamedSaves.Set<string>("pass", pass.text);

                userID = www.text;
                errorMessage.color = Color.green;
                errorMessage.text = "Loading...";
                SceneFadeInOut.Instance.StartSceneEnding();
            }
            else
            {
                errorMessage.text = "Sorry, but something went wrong...\nMaybe invalid email or password.";
                startButton.interactable = true;
            }
        }
        else
        {
            errorMessage.text = "Sorry, but something went wrong...\n" + www.error;
            startButton.interactable = true;
        }
    }

    public static byte[ ] GetHash( string inputString )
    {
        HashAlgorithm algorithm = SHA1.Create( );
        return algorithm.ComputeHash( Encoding.UTF8.GetBytes( inputString ) );
    }

    /// <summary>
    /// Each byte becomes two hex digits, so the 20-byte SHA-1 digest yields 40 characters. For
    /// example, byte 0x0A becomes "0A".
    /// </summary>
    public static string GetHashString( string inputString )
    {
        StringBuilder sb = new StringBuilder( );
        foreach( byte b in GetHash( inputString ) )
            sb.Append( b.ToString( "X2" ) );
        return sb.ToString( );
    }
}
