/*
 * Upgrades the player's storage one level: UpgradeStorage passes the next level's price to
 * SpendRes with OnUpgradeStorage as the callback, which raises cur_storage_lvl, closes to a new
 * CastleBook and reports the level to quests.
 */
using System;

[Serializable]
public partial class StorageUp : BigDialog
{
    [NonSerialized]
    public static StorageUp me;

    public virtual void UpgradeStorage(object obj)
    {
        // obj must be a SOLRADORElement, or element is null and GetCenterPoint throws.
        SOLRADORElement element = obj as SOLRADORElement;
        StorageLevel nextLevel = MainGame.player.GentNextStorageLvl();
        MainGame.player.SpendRes(new StatCriSpend(("storageup_" + nextLevel.lvl), 1), nextLevel.price, new ActionCallable(OnUpgradeStorage), element.GetCenterPoint());
    }

    void OnUpgradeStorage()
    {
        StorageUp dialog = this;
        StorageLevel nextLevel = MainGame.player.GentNextStorageLvl();
        MainGame.player.cur_storage_lvl = (MainGame.player.cur_storage_lvl + 1);
        dialog.BackToCastle();
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_STORAGE, MainGame.player.cur_storage_lvl);
    }

    void BackToCastle()
    {
        CloseDone();
        new CastleBook();
    }

    /// <summary>
    /// Wraps an Action as a Boo ICallable; Call ignores its arguments and returns null.
    /// </summary>
    sealed class ActionCallable : Boo.Lang.ICallable
    {
        readonly Action action;

        public ActionCallable(Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }
}
