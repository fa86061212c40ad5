/*
 * Starts ink dialogs, stored as compiled JSON under the streaming assets, one at a time. Each
 * dialog goes to a plot, encounter or phone window, chosen by the first global tag of its
 * default-language version. A request made while a dialog is active is queued. OnDialogEnd calls
 * the finished handler and clears the active flag, and Update then starts the next queued dialog.
 * Dialog ids come from the default-language folder at Awake, while the story text is read from the
 * current locale's folder. The class also reads and writes .ink source files.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using System.IO;
using System.Linq;
using System;
using Torretix.UI;

public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
    public const string PLAYER_PREFIX = "p:";
    public const string PLAYER_ID = "player";
    public const string PLAYER_SKIN = "scientist";

    private struct QueuedDialog
    {
        /// <summary>
        /// Holds the arguments of a StartDialog call that arrived while another dialog was active,
        /// so that the call can be replayed unchanged.
        /// </summary>
        public string id;
        public Action<string> dialogFinishedHandler;
        public Hashtable vars;
    }
    private Queue<QueuedDialog> dialogsQueue = new Queue<QueuedDialog>();

    [Header("Dialog windows")]
    [SerializeField] private PlotDialogWindow plotDialog;
    [SerializeField] private PhoneDialogWindow phoneDialog;
    [SerializeField] private EncounterDialogWindow encounterDialog;

    [SerializeField] private string defaultLang = "English";
    [SerializeField] private string portraitsFolder = "StoryCharacters";
    [SerializeField] private string dialogsFolder = "Dialogs";

    [Header("Head animations")]
    [SerializeField] private AnimatorOverrideController[] _controllers;

    private Texture2D storyCharactersAtlas;
    private string dialogsPath;
    
    /// <summary>
    /// File names without extension, collected once in Awake from the default-language folder, so a
    /// file added later is not found by DialogExists(id).
    /// </summary>
    private string[] dialogIDs;

    private bool isDialogActive;
    private string activeDialogID;


    event Action<string> DialogFinished;

    protected override void Awake()
    {
        base.Awake();

        isDialogActive = false;
        // Ends with a slash so that a language name can be appended directly, as in dialogsPath +
        // lang.
        dialogsPath = string.Concat(Application.streamingAssetsPath, "/", dialogsFolder, "/");
        dialogIDs = GetDialogIDs();
    }

    void Start()
    {
        // The portraits folder lies in the streaming assets, as the dialogs folder does.
        string portraitsPath = string.Concat(Application.streamingAssetsPath, "/", portraitsFolder);
        if (Directory.Exists(portraitsPath))
        {
            StreamingAssetManager.Instance.LoadSprites(portraitsPath);
        }
    }

    void Update()
    {
        // Starts at most one queued dialog per frame, and only while none is active; StartDialog
        // queues it again if it finds another one active.
        if (!isDialogActive && dialogsQueue.Count > 0)
        {
            var queueDialog = dialogsQueue.Dequeue();

            Debug.LogWarningFormat("[Dialog::DialogManager] dialog \"{0}\" enqueued.", queueDialog.id);
            StartDialog(queueDialog.id, queueDialog.dialogFinishedHandler, queueDialog.vars);
        }
    }

    public void StartDialog(string id, Action<string> dialogFinishedHandler = null, Hashtable vars = null)
    {
        Debug.LogFormat("[Dialog::DialogManager] start dialog \"{0}\".", id);
        if (!DialogExists(id))
        {
            Debug.LogWarningFormat("[Dialog::DialogManager] dialog \"{0}\" doesn't exist.", id);
            return;
        }

        // The type is always read from the default-language file, even when the story shown comes
        // from another locale.
        string dialogType = GetDialogType(id);
        if(dialogType == null)
        {
            Debug.LogWarning("[Dialog::DialogManager] dialog type is null. Return.");
            return;
        }

        // Requests are validated before queuing, so only existing dialogs with a type tag enter
        // the queue.
        if (isDialogActive)
        {
            var queueDialog = new QueuedDialog()
            {
                id = id,
                dialogFinishedHandler = dialogFinishedHandler,
                vars = vars
            };
            dialogsQueue.Enqueue(queueDialog);

            Debug.LogWarning("[Dialog::DialogManager] You trying to open another dialog window when there is active one. Return.");
            Debug.LogWarningFormat("[Dialog::DialogManager] ActiveDialog: \"{0}\" you're about to open \"{1}\".", activeDialogID, id);
            Debug.LogWarningFormat("[Dialog::DialogManager] \"{0}\" is enqueued to call.", queueDialog.id);
            return;
        }

        isDialogActive = true;
        activeDialogID = id;
        // Replaces any earlier handler; OnDialogEnd invokes it once and then clears it.
        DialogFinished = dialogFinishedHandler;

        Story story = LoadDialog(id, LocalizationManager.Instance.GetCurrentLocale());
        if (dialogType == "plot")
        {
            plotDialog.StartStory(story, vars);
        }
        else if (dialogType == "encounter")
        {
            encounterDialog.StartStory(story, vars);
        }
        else if(dialogType == "phone")
        {
            phoneDialog.StartStory(story, vars);
        }
        else
        {
            Debug.LogWarningFormat("[Dialog::DialogManager] unknown dialog type \"{0}\". Return.", dialogType);
            // No window opens to end it, so the dialog is not left active.
            isDialogActive = false;
        }
    }

    public void OnDialogEnd(string exit)
    {
        Debug.LogFormat("[Dialog::DialogManager] dialog end with exit: {0}", exit);

        var plotDialogWindow = UIManager.Instance.GetWindow<PlotDialogWindow>();
        var encounterDialogWindow = UIManager.Instance.GetWindow<EncounterDialogWindow>();
        // Only plot and encounter windows are closed here; this method does not close a phone
        // dialog window.
        if (UIManager.Instance.IsWindowOpen(plotDialogWindow) || UIManager.Instance.IsWindowOpen(encounterDialogWindow))
        {
            UIManager.Instance.CloseActiveWindow(true);
        }

        // The handler runs while isDialogActive is still true, so a StartDialog made from inside
        // it is queued and later started by Update.
        if (DialogFinished != null)
        {
            DialogFinished(exit);
        }
        DialogFinished = null;

        isDialogActive = false;
        activeDialogID = string.Empty;
    }

    public bool DialogExists(string id)
    {
        // Checks against the id list cached at Awake, not against the disk.
        return dialogIDs.Contains(id);
    }
    public bool DialogExists(string id, string lang, string type = ".json")
    {
        // Looks for the file in the given language folder and all its subfolders.
        return File.Exists(GetDialogPath(id, lang, type));
    }

    public string[] GetDialogEndings(string id)
    {
        if (!DialogExists(id))
        {
            Debug.LogWarningFormat("[Dialog::DialogManager] dialog with id \"{0}\" is not found", id);
            return null;
        }

        var story = LoadDialog(id, defaultLang);
        // The global tags hold the dialog type first and the endings after it. For example, tags
        // plot, good, bad give the type plot and the endings good and bad.
        if (story.globalTags != null)
        {
            List<string> endings = story.globalTags;
            // The story is loaded fresh for this call, so dropping its first tag affects nothing
            // else.
            endings.RemoveAt(0);
            return endings.ToArray();
        }
        Debug.LogWarningFormat("[Dialog::DialogManager] there is no endings for id \"{0}\"", id);
        return null;
    }

    public string[] GetDialogIDs()
    {
        if (!Directory.Exists(dialogsPath + defaultLang))
        {
            Debug.LogWarningFormat("[Dialog::DialogManager] can't find folder: {0}{1}", dialogsPath, defaultLang);
            return null;
        }
        // The search is recursive, so files in subfolders count too and ids are matched by file
        // name alone.
        string[] dialogFiles = Directory.GetFiles(dialogsPath + defaultLang, "*.json", SearchOption.AllDirectories);
        dialogFiles = Array.ConvertAll<string, string>(dialogFiles, Path.GetFileNameWithoutExtension);
        return dialogFiles;
    }

    public AnimatorOverrideController GetAnimationOverride(string character)
    {
        foreach(AnimatorOverrideController controller in _controllers)
        {
            // Matches the controller's asset name exactly, and the first match is returned.
            if (controller.name == character)
            {
                return controller;
            }
        }
        Debug.LogWarningFormat("[Dialog::DialogManager] animation override \"{0}\" is not found", character);
        return null;
    }

    public string GetDialogContent(string id, string lang, string type = ".ink")
    {
        // Existence is checked for the requested type, .ink by default, which is the file read.
        if(DialogExists(id, lang, type))
        {
            return File.ReadAllText(GetDialogPath(id, lang, type));
        }
        Debug.LogWarningFormat("[Dialog::DialogManager] dialog with id \"{0}\" for \"{1}\" \"{2}\" lang is not found", id, lang, type);
        return null;
    }

    public bool SaveDialog(string id, string lang, string content)
    {
        // GetDialogPath only finds existing files; a new dialog goes to the language's folder.
        string path = GetDialogPath(id, lang, ".ink") ?? dialogsPath + lang + "/" + id + ".ink";
        File.WriteAllText(path, content);
        return true;
    }

    string GetDialogType(string id)
    {
        Story story = LoadDialog(id, defaultLang);
        if (story.globalTags != null)
        {
            return story.globalTags[0];
        }
        Debug.LogWarningFormat("[Dialog::DialogManager] there is no tag setup for id \"{0}\"", id);
        return null;
    }

    Story LoadDialog(string id, string lang)
    {
        if (!DialogExists(id, lang, ".json"))
        {
            Debug.LogWarningFormat("[Dialog::DialogManager] dialog with id \"{0}\" for \"{1}\" lang is not found", id, lang);
            return null;
        }
        // GetDialogPath defaults to .json, the compiled form that the ink Story constructor takes.
        string inkJSON = File.ReadAllText(GetDialogPath(id, lang));
        return new Story(inkJSON);
    }

    string GetDialogPath(string id, string lang, string type = ".json")
    {
        // When several subfolders hold the same file name, the first path returned is used. The
        // language folder must exist, because Directory.GetFiles throws otherwise.
        string[] paths = Directory.GetFiles(dialogsPath + lang + "/", id + type, SearchOption.AllDirectories);
        if (paths.Length > 0)
        {
            Debug.LogFormat("[Settings::DialogManager] GetDialogPath id: {0} path: {1}", id, paths[0]);
            return paths[0];
        }
        Debug.LogWarningFormat("[Settings::DialogManager] dialog \"{0}\" file not found", id);
        return null;
    }
}
