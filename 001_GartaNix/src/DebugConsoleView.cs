/*
 * An in-game debug console. Other scripts register named commands with AddDebugCommand. The player
 * types a command, completes it with Tab or clicks its button, and runs it with Return or the send
 * button. SetCommand resolves the text to a registered key through GetCommand, passes the whole
 * line so the command can pick out an argument, launches it and records it in a history walked
 * with the arrow keys. Messages go into a text box that drops its oldest lines when too tall.
 * Panels hide at x = -1000 and show at half the screen width.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

public class DebugConsoleView : MonoSingleton<DebugConsoleView>
{
    #region Static data and consts

    // Max lines displayed in the console
    private const int MAX_LINES = 20;

    // Log filename
    private const string LOG_FILENAME = "D:\\onlineTest.log";

    // Default command for displaying list of commands
    private const string LIST_COMMAND = "List";

    // Constant used to set the debug console off-screen
    private const float HIDDEN_POS_X = -1000;
    #endregion // Static data and consts

    #region Definitions
    // A pseudo-warpping method for commands with/without arguments
    public abstract class BaseDelegateCommand
    {
        /// <summary>
        /// SetCommand calls SetFullLineText with the whole input line just before Launch, so a
        /// command can take its argument from it.
        /// </summary>
        public abstract void SetFullLineText(string fullLineText);
        public abstract void Launch();
    }

    // Void messaging method delegate
    public class VoidDelegateCommand : BaseDelegateCommand
    {
        public delegate void VoidDelegate();

        private VoidDelegate method;

        public VoidDelegateCommand(VoidDelegate method)
        {
            this.method = method;
        }

        /// <summary>
        /// A void command takes no argument, so the line is ignored.
        /// </summary>
        public override void SetFullLineText(string fullLineText) { }

        public override void Launch()
        {
            method();
        }
    }

    // String argument messaging method delegate
    public class StringParamDelegateCommand : BaseDelegateCommand
    {
        public delegate void StringParamDelegate(string arg);

        private StringParamDelegate method;
        private string arg;

        public StringParamDelegateCommand(StringParamDelegate method)
        {
            this.method = method;
            this.arg = String.Empty;
        }

        public override void SetFullLineText(string fullLineText)
        {
            // The argument is the text after the last space. Example: "Speed 3" gives "3". A line
            // with no space leaves arg as it was: empty at first, otherwise the value from an
            // earlier launch.
            int index = fullLineText.LastIndexOf(' ');
            if (index >= 0)
            {
                arg = fullLineText.Substring(index + 1);
            }
        }

        public override void Launch()
        {
            method(arg);
        }
    }
    #endregion // Definitions

    #region Graphics data
    [Header("Graphics")]
    [SerializeField] private Text consoleText;
    [SerializeField] private Button consoleButton;
    [SerializeField] private GameObject consoleContainer;
    [SerializeField] private Button clearConsoleButton;
    [SerializeField] private InputField inputField;
    [SerializeField] private Button sendButton;
    [SerializeField] private Button listCmdButton;
    [SerializeField] private GameObject buttonsCmdContainer;
    [SerializeField] private Transform buttonsCmdParent;
    [SerializeField] private Button buttonCmdPrefab;
    [SerializeField] private Button closeCmdButton;
    #endregion

    #region Debug parameters
    [Header("Debug parameters")]
    [SerializeField] private bool active = true;
    #endregion

    private Dictionary<string, BaseDelegateCommand> debugCommands = new Dictionary<string, BaseDelegateCommand>();
    /// <summary>
    /// Holds the command chosen by Tab. When empty, previousInputText supplies the command instead.
    /// </summary>
    private string currentCommand = string.Empty;
    /// <summary>
    /// The text last typed into the field, kept up to date by InputListener.
    /// </summary>
    private string previousInputText = string.Empty;
    /// <summary>
    /// The matches from the last Tab press. Fresh matches are compared with them to decide whether
    /// Tab cycles or starts over.
    /// </summary>
    private List<string> matchesCommands = new List<string>();
    private List<string> commandsHistory = new List<string>();
    /// <summary>
    /// Index of the next history entry the arrow keys show. It stays -1 until a command has run,
    /// which disables the Up key.
    /// </summary>
    private int commandHistoryIndex = -1;
    private int commandIndex = 0;

    // Values used to hide and reveal the container
    private float initialConsoleContainerPosX;
    private float initialButtonsContainerPosX;

    // Returns the container visibility
    public bool IsActive
    {
        // Active and not moved off-screen.
        get { return consoleContainer.activeSelf && consoleContainer.transform.position.x != HIDDEN_POS_X; }
    }

    #region Public Interface

    //Add a message to be displayed on the console view
    public void DisplayMessage(string message, DebugMessageDecorator.MessageSeverity severity = DebugMessageDecorator.MessageSeverity.DEBUG)
    {
        if (consoleText != null)
            consoleText.text += DebugMessageDecorator.Decorate(severity, message);

        // Oldest lines are removed after each append until the text fits the box.
        TruncateOverflowingLines();
    }

    public void ResetInitialPosition(float scale = 1)
    {
        if (consoleContainer != null)
        {
            // Example: a 1080-pixel-wide screen with scale 1 gives x = 540. This only updates the
            // stored show position and moves nothing.
            initialConsoleContainerPosX = Screen.width * 0.5f * scale;
        }

        if (buttonsCmdContainer != null)
        {
            initialButtonsContainerPosX = Screen.width * 0.5f * scale;
        }
    }

    public void ClearConsole()
    {
        consoleText.text = string.Empty;
    }

    public void AddDebugCommand(string commandName, BaseDelegateCommand callback)
    {
        if (!debugCommands.ContainsKey(commandName))
        {
            // A duplicate name is skipped without notice, so the first handler registered under a
            // name stays.
            debugCommands[commandName] = callback;

            // A click fills in just the name, so only commands without an argument get a button.
            if (callback is VoidDelegateCommand)
            {
                Button buttonCmdClone = Instantiate(buttonCmdPrefab, buttonsCmdParent);
                buttonCmdClone.onClick.AddListener(() => ManualSetCommand(commandName));

                Text buttonCmdText = buttonCmdClone.GetComponentInChildren<Text>();
                buttonCmdText.text = commandName + " Cmd";
            }
        }
    }

    public void ManualSetCommand(string command)
    {
        // Assigning the text raises onValueChanged. InputListener then stores the name as typed
        // text and clears currentCommand before SetCommand runs it.
        inputField.text = command;
        SetCommand();
    }

    #endregion

    #region Private Interface

    // Start gets called right after Awake upon initialization of the script

    void Awake()
    {
    }

    void Start()
    {
        if (consoleContainer != null)
        {
            // Save the position of the console when will show and move it off-screen
            initialConsoleContainerPosX = Screen.width * 0.5f;
            // The console starts hidden. The first console click finds it away from the stored
            // centre and shows it.
            consoleContainer.transform.SetPositionX(HIDDEN_POS_X);
        }

        // Add listener to send button
        sendButton.onClick.AddListener(() => SetCommand());
        consoleButton.onClick.AddListener(() => OnConsoleClick());

        if (buttonsCmdContainer != null)
        {
            // Save the position of the console when will show and move it off-screen
            initialButtonsContainerPosX = Screen.width * 0.5f;
            buttonsCmdContainer.transform.SetPositionX(HIDDEN_POS_X);
            buttonsCmdContainer.SetActive(false);
        }

        // The list button runs List and opens the command-button panel at the screen centre.
        listCmdButton.onClick.AddListener(() =>
        {
            ManualSetCommand(LIST_COMMAND);
            initialButtonsContainerPosX = Screen.width * 0.5f;
            buttonsCmdContainer.transform.SetPositionX(initialButtonsContainerPosX);
            buttonsCmdContainer.SetActive(true);
        });

        // Closing the panel also toggles the console, using the same position check as the console
        // button.
        closeCmdButton.onClick.AddListener(() =>
        {
            buttonsCmdContainer.transform.SetPositionX(HIDDEN_POS_X);
            buttonsCmdContainer.SetActive(false);
            OnConsoleClick();
        });

        clearConsoleButton.onClick.AddListener(() => ClearConsole());

        // Add listener to detect the onvalue change
        inputField.onValueChanged.AddListener(InputListener);

        // Add commands
        AddDebugCommand(LIST_COMMAND, new VoidDelegateCommand(() =>
        {
            DisplayMessage("Commands List:", DebugMessageDecorator.MessageSeverity.WARNING);
            foreach (var entry in debugCommands)
            {
                DisplayMessage(entry.Key, DebugMessageDecorator.MessageSeverity.WARNING);
            }
        }));
    }

    private void InputListener(string value)
    {
        previousInputText = value;
        // An edit drops the command Tab completed; the line is matched again from its text.
        currentCommand = string.Empty;
    }

    private void OnDestroy()
    {
    }

    private void OnConsoleClick()
    {
        // Check if was moved
        if (consoleContainer.transform.position.x != initialConsoleContainerPosX)
        {
            // Turn on, move to the center
            consoleContainer.SetActive(true);
            // The centre is re-read from the current screen width on each show, and the next click
            // compares against that value.
            initialConsoleContainerPosX = Screen.width * 0.5f;
            consoleContainer.transform.SetPositionX(initialConsoleContainerPosX);
        }
        else
        {
            // Move off-screen and deactivate
            consoleContainer.transform.SetPositionX(HIDDEN_POS_X);
            consoleContainer.SetActive(false);
        }
    }

    // Cleansing the console from overflown log messages.
    private bool TruncateOverflowingLines()
    {
        // If console does not exists, don't ask it's width
        if (consoleContainer == null)
            return false;

        float maxWidth = consoleText.preferredWidth;
        float currentTextHeight = 0;
        float maxTextHeight = consoleText.rectTransform.sizeDelta.y;

        do
        {
            currentTextHeight = consoleText.preferredHeight;

            // Drops the first line, which is the oldest message, and measures again. A single line
            // taller than the box leaves the text empty.
            if (currentTextHeight > maxTextHeight)
            {
                string[] lines = consoleText.text.Split('\n');
                consoleText.text = string.Join("\n", lines, 1, lines.Length - 1);
            }
        } while (currentTextHeight > maxTextHeight && maxTextHeight > 0);

        return true;
    }

    // Parse the whole console text for any valid command based on inputfield value.
    private string GetCommand(string command)
    {
        // Matches against the currentCommand field, not the argument. A key equal to it wins;
        // otherwise the first key containing it, ignoring case, wins in dictionary order. An empty
        // search matches no key. A line that matches none may end with an argument after its
        // last space: then the first command taking one whose key contains the text before that
        // space wins. The argument is returned only when nothing matches.
        if (debugCommands.ContainsKey(currentCommand))
            return currentCommand;
        foreach (var debugCommand in debugCommands)
        {
            if (currentCommand != string.Empty && debugCommand.Key.ToLower().Contains(currentCommand.ToLower()))
                return debugCommand.Key;
        }
        // Example: "speed 3" has its last space at 5, so a command that takes an argument and
        // whose key contains "speed" is chosen. A space at index 0 does not count.
        int index = currentCommand.LastIndexOf(' ');
        foreach (var debugCommand in debugCommands)
        {
            if (index > 0 && debugCommand.Value is StringParamDelegateCommand && debugCommand.Key.ToLower().Contains(currentCommand.Substring(0, index).ToLower()))
                return debugCommand.Key;
        }
        return command;
    }

    /// <summary>
    /// Compares two match lists element by element, in order. Tab uses it to tell whether the same
    /// text produced the same matches as the last press.
    /// </summary>
    private bool AreCommandsEquals(List<string> left, List<string> right)
    {
        if (left.Count != right.Count)
            return false;

        for (int i = 0; i < left.Count; ++i)
        {
            if (left[i] != right[i])
                return false;
        }

        return true;
    }


    #region Update related methods
    private void Update()
    {
        if (inputField != null)
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Matches come from the text as typed, not from the completion. The completion is
                // written with the listener removed, so previousInputText is left alone. Empty
                // text matches every key.
                string lowerPreviousInputText = previousInputText.ToLower();
                List<string> localMatchesCommands = new List<string>();
                foreach (var pair in debugCommands)
                {
                    string lowerKey = pair.Key.ToLower();
                    if (lowerKey.Contains(previousInputText.ToLower()))
                    {
                        localMatchesCommands.Add(pair.Key);
                    }
                }

                // The same matches as the last press step to the next one, wrapping. Example:
                // typed "te" with keys "Test 1" and "Test 2" fills in "Test 1", then "Test 2",
                // then "Test 1" again.
                if (AreCommandsEquals(matchesCommands, localMatchesCommands) && matchesCommands.Count > 0)
                {
                    commandIndex = (commandIndex + 1) % matchesCommands.Count;
                }
                else
                {
                    commandIndex = 0;
                }

                matchesCommands = localMatchesCommands;

                if (matchesCommands.Count > 0)
                {
                    currentCommand = matchesCommands[commandIndex];
                    // The listener is detached so that filling in the completion neither clears
                    // currentCommand nor overwrites the typed text.
                    inputField.onValueChanged.RemoveListener(InputListener);
                    inputField.text = currentCommand;
                    inputField.caretPosition = inputField.text.Length;
                    inputField.onValueChanged.AddListener(InputListener);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                SetCommand();
            }
            else if(Input.GetKeyDown(KeyCode.UpArrow) && commandHistoryIndex >= 0)
            {
                UpdateHistory(-1);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow) && commandHistoryIndex >= 0 && commandHistoryIndex < commandsHistory.Count)
            {
                UpdateHistory(1);
            }
        }
    }

    private void SetCommand()
    {
        // Typed text is used only when no completion is pending.
        if(currentCommand == string.Empty)
        {
            currentCommand = previousInputText;
        }
        // The full line, argument included, is captured before currentCommand is resolved.
        string fullCommand = inputField.text;
        currentCommand = GetCommand(currentCommand);
        if (debugCommands.ContainsKey(currentCommand))
        {
            DisplayMessage("Selected command: " + currentCommand,
                    DebugMessageDecorator.MessageSeverity.WARNING);
            debugCommands[currentCommand].SetFullLineText(fullCommand);
            debugCommands[currentCommand].Launch();
            // Only recognised commands go into history, and the index is moved to the newest
            // entry.
            commandsHistory.Add(currentCommand);
            commandHistoryIndex = commandsHistory.Count - 1;
        }
        else
        {
            DisplayMessage("Unrecognized command: " + previousInputText,
                    DebugMessageDecorator.MessageSeverity.WARNING);
        }

        // Clearing the field also raises InputListener. The resets below leave all three values
        // empty for the next command.
        inputField.text = string.Empty;
        currentCommand = string.Empty;
        previousInputText = string.Empty;
    }

    private void UpdateHistory(int inc)
    {
        // This value is replaced right away. Assigning the field below raises InputListener, which
        // stores the entry as typed text and clears currentCommand, so Return resolves the entry
        // by its text.
        previousInputText = inputField.text;
        currentCommand = commandsHistory[commandHistoryIndex];
        inputField.text = currentCommand;
        // The index moves after the entry is shown, so the first Up repeats the newest entry.
        // Example: history [A, B] at index 1. Up shows B and moves to 0. Up shows A and stays at 0
        // because of the clamp. Down shows A and moves to 1.
        commandHistoryIndex += inc;
        commandHistoryIndex = Mathf.Clamp(commandHistoryIndex, 0, commandsHistory.Count - 1);
    }
    #endregion
    #endregion
}
