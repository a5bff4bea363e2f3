/*
 * Keeps one ActionPointRefresher for each key in UserStatus.actionPointKeyNames_g and calls update
 * on every one of them each frame. setup must run once before the indexer is used. A second setup
 * call would throw when it adds a key that already exists, and the indexer throws
 * KeyNotFoundException for an unknown type.
 */
using System.Collections.Generic;

public class UserStatusUpdater : UnityEngine.MonoBehaviour
{
    Dictionary<string, ActionPointRefresher> actionPointRefreshers_ = new Dictionary<string, ActionPointRefresher>();

    public UserStatusUpdater()
    {
    }

    // 型に対応したインスタンスを取得
    public ActionPointRefresher this[string type]
    {
        get { return actionPointRefreshers_[type]; }
    }

    // Use this for initialization
    public void setup()
    {
        UserStatus userStatus = Singleton<UserStatus>.Instance;
        for (int i = 0; i < UserStatus.actionPointKeyNames_g.Length; ++i) {
            ActionPointRefresher refresher = new ActionPointRefresher(userStatus, UserStatus.actionPointKeyNames_g[i]);
            actionPointRefreshers_.Add(UserStatus.actionPointKeyNames_g[i], refresher);
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach (KeyValuePair<string, ActionPointRefresher> item in actionPointRefreshers_) {
            item.Value.update();
        }
    }
}
