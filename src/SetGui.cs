/*
 * Switches whether a UI button accepts input, by setting its interactable flag.
 */
using UnityEngine.UI;

public static class SetGui
{
    public static void SetButtonEnable(Button button)
    {
        button.interactable = true;
    }

    public static void SetButtonDisable(Button button)
    {
        button.interactable = false;
    }
}
