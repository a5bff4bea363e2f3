/*
 * Holds one lazily created instance per type T behind a lock. On first access Instance creates it
 * through set(null), set stores both a strong reference and a WeakReference to the same object,
 * and clear drops both so the next Instance access builds a fresh T.
 */
using System;
using UnityEngine;

#region // String指定
/*! シングルトンをつくるアクセスヘルパークラス
    Singleton<MyClass>.Instance で取得する
*/
public static class Singleton<T> where T : class, new() {
    private static T implementation_ = null;
    private static WeakReference refTarget_ = null;
    private static System.Object lock_ = new System.Object();

    //! 明示的にインスタンスをセットします
    public static void set( T instance ) {
        if (null != implementation_) {
            // A second set still goes on to replace the existing instance after this warning.
            Debug.LogWarning("multi call ServiceLocator::set");
        }
        if ( null != instance) {
            implementation_ = instance;
        } else {
            implementation_ = new T();
        }
        refTarget_ = new WeakReference( implementation_ );

        SingletonClassCollection.regist( typeof(T) );
    }

    //! シングルトンを解放する
    public static void clear() {
        lock( lock_ ) {
            if ( null != implementation_ ) {
                SingletonClassCollection.unregist( typeof(T) );
            }
            implementation_ = null;
            refTarget_ = null;
        }
    }

    //! このシングルトンが作成済みかどうかをチェックする
    public static bool Valid {
        get {
            lock( lock_ ) {
                return !(null == implementation_);
            }
        }
    }

    //! インスタンスを入手する
    public static T Instance {
        get {
            lock( lock_ ) {
                if (null == refTarget_ && null == implementation_) {
                    set( null );
                }
                if ( null != refTarget_ ) {
                    // Because implementation_ keeps a strong reference, the weak target stays
                    // alive until clear runs.
                    return (T)refTarget_.Target;
                }
                return null;
            }
        }
    }
}
#endregion // String指定
