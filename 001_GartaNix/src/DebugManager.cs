/*
 * Registers two console commands, Test 1 and Test 2, whose actions are empty; each also gets a
 * button.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
    void Start()
    {
        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Test 1", new DebugConsoleView.VoidDelegateCommand(() =>
        {
        }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Test 2", new DebugConsoleView.VoidDelegateCommand(() =>
        {
        }));
    }
}
