/*
 * Lets the user pick a dialog id and a language from two dropdowns, shows that dialog's .ink text,
 * and create a new empty dialog under a typed id. The save button starts an external process whose
 * output ends up in a label. UpdateDialogIDs rebuilds both dropdown lists from the localization
 * and dialog managers, and both dropdowns share one handler that loads content for the pair they
 * currently select. The process callbacks are static and run outside Unity's main thread. They
 * write their output to a file in the streaming assets folder and raise a static flag, which
 * Update polls on the main thread before copying the file into the label.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Пока доступен только selecting existing и создание нового, редактирования нет.
/// </summary>
public class DialogEditorWindow : MonoBehaviour
{
    [SerializeField] private Dropdown _dialogSelection;
    [SerializeField] private Dropdown _langSelection;

    /// <summary>
    /// Скомпилировать
    /// </summary>
    [SerializeField] private Button _saveButton;

    [SerializeField] private Button _closeButton;

    /// <summary>
    /// Создать новый
    /// </summary>
    [SerializeField] private Button _newButton;
    [SerializeField] private InputField _newDialogId;
    [SerializeField] private InputField _dialogTextView;
    
    [SerializeField] private Text _text;

    /// <summary>
    /// Set in Start. The static UpdateView reaches the label through it, so it must be assigned
    /// before any process output arrives.
    /// </summary>
    public static DialogEditorWindow Instance;

    /// <summary>
    /// Kept in the same order as the dropdown options, so a dropdown's value is used directly as an
    /// index into these arrays.
    /// </summary>
    private string[] _langs;
    private string[] _dialogIDs;

    private int _currLangIndex = 0;
    private int _currDialogIdIndex = 0;
    
    private void Start()
    {
        Instance = this;
        UpdateDialogIDs();
        _langSelection.onValueChanged.AddListener(UpdateDialogView);
        _dialogSelection.onValueChanged.AddListener(UpdateDialogView);
        _saveButton.onClick.AddListener(Test);
        _newButton.onClick.AddListener(CreateNewDialog);
        _text.text = "1";

        // Cached in a static field so the static process callbacks can build the output path
        // without calling Unity API off the main thread.
        strPath = Application.streamingAssetsPath;
    }

    private static string strPath;

    /// <summary>
    /// Set by the process callbacks and cleared by Update after the label is refreshed; it hands
    /// the result from the worker thread to the main thread.
    /// </summary>
    private static bool outputReady = false;

    private void Update()
    {
        if (outputReady)
        {
            UpdateView();
            outputReady = false;
        }
    }

    /// <summary>
    /// Ignores index and reads both dropdowns, so one handler serves a change in either. The dialog
    /// is loaded with the .ink extension for the selected language.
    /// </summary>
    private void UpdateDialogView(int index)
    {
        _currLangIndex = _langSelection.value;
        _currDialogIdIndex = _dialogSelection.value;
        _dialogTextView.text = DialogManager.Instance.GetDialogContent(_dialogIDs[_currDialogIdIndex], _langs[_currLangIndex], ".ink");
    }

    private void SaveDialog()
    {
        Debug.Log("Save");
        DialogManager.Instance.SaveDialog(_dialogIDs[_currDialogIdIndex], _langs[_currLangIndex], _dialogTextView.text);
    }

    private void CreateNewDialog()
    {
        // With an empty id nothing is saved and the view keeps its text.
        if (string.IsNullOrEmpty(_newDialogId.text))
        {
            return;
        }
        // The view is cleared first, so the new dialog is saved with empty content under the
        // currently selected language.
        _dialogTextView.text = string.Empty;
        DialogManager.Instance.SaveDialog(_newDialogId.text, _langs[_currLangIndex], _dialogTextView.text);
        // Rebuilds both option lists so the new id appears in the dialog dropdown.
        UpdateDialogIDs();
    }

    private void UpdateDialogIDs()
    {
        _langs = LocalizationManager.Instance.GetSupportedLanguages();
        _dialogIDs = DialogManager.Instance.GetDialogIDs();
        _langSelection.ClearOptions();
        _dialogSelection.ClearOptions();
        _langSelection.AddOptions(_langs.ToList());
        _dialogSelection.AddOptions(_dialogIDs.ToList());
    }


    private void Test()
    {
        // Redirecting output requires UseShellExecute to be false, and EnableRaisingEvents must be
        // set for Exited to fire.
        var process = new Process();
        process.StartInfo.FileName = "pwd";
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.UseShellExecute = false;
        process.EnableRaisingEvents = true;
        process.ErrorDataReceived += OnProcessError;
        process.Exited += OnCompileProcessComplete;
        process.Start();
    }

    private static void UpdateView()
    {
        // Runs on the main thread through Update, so it may touch the label.
        string s = File.ReadAllText(strPath + "/outputto.txt");
        Instance._text.text = s;
    }

    private static void OnProcessError(object sender, DataReceivedEventArgs e)
    {
        var p = (Process)sender;
        // Reads the remaining redirected output and overwrites outputto.txt. The flag is set last
        // so Update never reads the file before it is written.
        var s = p.StandardError.ReadToEnd();
        File.WriteAllText(strPath + "/outputto.txt", s);
        Debug.Log(s);
        outputReady = true;
    }

    private static void OnCompileProcessComplete(object sender, EventArgs e)
    {
        var p = (Process)sender;
        // Same order as the error callback: write the file first, then raise the flag.
        var s = p.StandardOutput.ReadToEnd();
        File.WriteAllText(strPath + "/outputto.txt", s);
        Debug.Log(s);
        outputReady = true;
    }
}
