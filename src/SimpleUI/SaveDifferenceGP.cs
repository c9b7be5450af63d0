using System.IO;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.Core;
using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// After a social sign-in or sign-out finds a save on the account: shows the level of the
    /// current save and of the account's, and lets the player keep one. Keeping the current one
    /// turns saving back on and uploads it to the account; taking the account's drops the local
    /// delta of the current one and reloads the game, which then loads the account's.
    /// </summary>
    public static class SaveDifferenceGP
    {
        public static void ShowInformation(SharedLogicCore current, SharedLogicCore fromAccount, bool isSignIn)
        {
            string text = string.Format(GameLocalization.Localize("save_difference_description"),
                current.Get<ExperienceModule>().GetLvl(), fromAccount.Get<ExperienceModule>().GetLvl());
            YesNoDialog.YesNoDialog.Show(
                GameLocalization.Localize(isSignIn ? "save_difference_signin_title" : "save_difference_signout_title"),
                text,
                GameLocalization.Localize("save_difference_keep_current"),
                () =>
                {
                    UnitySharedLogic.Instance.CanSave = true;
                    UnitySharedLogic.Instance.Save();
                },
                GameLocalization.Localize("save_difference_take_account"),
                () =>
                {
                    File.Delete(Path.Combine(Application.persistentDataPath, "localData.d"));
                    global::Core.SceneLoader.FullReload();
                });
        }
    }
}
