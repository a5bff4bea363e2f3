/*
 * Captures the screen and uploads it with a thumbnail through HTTP form posts. createSnapshot must
 * run first: its coroutine reads the finished frame, shrinks it to a 192x108 thumbnail, hands a
 * copy to the caller, JPEG-encodes both images and sets isStep1Finish_. send stores the form
 * parameters in parameter_ and starts the upload coroutine, which posts a step-1 check, waits for
 * encoding, then posts both JPEGs with a step-2 key and reports the returned id. Nested coroutines
 * are driven by pumping MoveNext, and the last value each yields is read back through Current as
 * its result.
 */
using System.Collections;
using UnityEngine;

/*! 写真撮影アップローダ
*/
public class SnapshotUploader : MonoBehaviour {
    public delegate void CreateTextureCallback( Texture2D texture );
    /// <summary>
    /// Reports success and the uploaded picture's id; failures pass -1, and destroy passes true
    /// with 0.
    /// </summary>
    public delegate void EndCallback( bool isSuccess, int id );

    //! ステップ
    private int step_ = -1;
    //! 左上の小窓のテクスチャ
    private Texture2D snapshotTexture_ = null;
    //! 写真ファイル
    private JPGEncoder snapshotFile_ = null;
    //! サムネイルファイル
    private JPGEncoder thumbnailFile_ = null;
    //! ステップ1終了
    private bool isStep1Finish_ = false;

    //! パラメータ
    private System.Collections.Hashtable parameter_ = null;
    //! JPGエンコード後コールバック
    private CreateTextureCallback createTextureCallback_ = null;
    //! 送信終了後コールバック
    private EndCallback endCallback_ = null;

    //! サムネイルサイズ
    private static Vector2 thumbnailSize_g = new Vector2(192f, 108f);

    /// <summary>
    /// Error ids that get their own messages in onError; any other id uses the generic format.
    /// </summary>
    private const int maintenanceErrorId_g = 12;
    private const int uploadDaylyLimitErrorId_g = 2;  //!< アップロード回数制限
    
    private const int retryCount_g = 10;

    //! 圧縮率
    private const float compressionRate_g = 70f;
    //! サムネイルの圧縮率
    private const float thumbnailRate_g = 80f;

    /*! スナップショットを作成
    @param callback スナップショット作成終了後コールバック
    */
    public void createSnapshot( CreateTextureCallback callback ) {
        // コールバックがnullなら何もしない
        if (callback == null) {
            return;
        }
        // step_ becomes 0 here; send refuses to run while it is still -1, so createSnapshot has to
        // be called first.
        step_ = 0;
        // Reset so a new upload waits for this capture's encoding, not an earlier one.
        isStep1Finish_ = false;
        createTextureCallback_ = callback;
        
        // 処理開始
        StartCoroutine( "onCreateSnapshot" );
    }
    
    /*! スナップショットを送る
    @param name キングダム名
    @param level レベル
    @param contryId 国ID
    @param concept コンセプト
    @param castleName 城名
    @param callback 送信終了後コールバック
    */
    public void send( string name, int level, string contryId, string concept, string castleName, EndCallback callback ) {
        if (callback == null) {
            return;
        }
        if (step_ < 0) {
            Debug.LogError("error: not created snapshot!!");
            return;
        }

        // 通信タイムスタンプ
        ClockTimer timer = ServiceLocator<ClockTimer>.Instance;

        // コールバック登録
        this.endCallback_ = callback;
        long ts = timer.Sec;
        // Values are stored as strings because getKey casts each entry to string; step is
        // rewritten by getKey1 and getKey2.
        parameter_ = new System.Collections.Hashtable() { { "ts", ts.ToString() }, { "user", name}, { "step", "1"}, { "lvl", level.ToString()},
                                                          { "prefecture", contryId }, { "concept", concept }, { "castle", castleName } };
        // 送信処理開始
        StartCoroutine( "OnUploadProcess" );
    }
    
    /*! キャンセル 
    画像生成中、画像送信中でも送信はキャンセルされる
    */
    public void cansel() {
        // Stops capture, encoding and upload coroutines alike; no callback is invoked for the
        // interrupted work.
        StopAllCoroutines();
    }

    /*! スナップショット作成コルーチン
    非同期なのでコールバックで結果を受け取る
    */
    private IEnumerator onCreateSnapshot() {
        // スクリーンショット作成
        yield return new WaitForEndOfFrame();
        // Runs after WaitForEndOfFrame so ReadPixels copies the fully rendered frame from the
        // screen into this RGB24 texture.
        Texture2D tex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
        tex.Apply();

        // サムネイル用に縮小（バイリニア近似法を使っているので、複数回縮小すると劣化が速く進んで使い物にならない。なので一度で縮小する）
        yield return new WaitForEndOfFrame();
        Texture2D thumbnailTexture = new Texture2D( (int)thumbnailSize_g.x, (int)thumbnailSize_g.y, TextureFormat.RGB24, false );
        // copyTexture is stepped one yield per frame here, so the thumbnail is built across
        // several frames.
        IEnumerator e = copyTexture( tex, thumbnailTexture );
        while (e.MoveNext()) {
            yield return null;
        }
        // A copy is handed to the callback because thumbnailTexture itself is destroyed once
        // encoding ends.
        snapshotTexture_ = Instantiate( thumbnailTexture ) as Texture2D;
        createTextureCallback_( snapshotTexture_ );

        // スナップショットのエンコード作成
        snapshotFile_ = new JPGEncoder( tex, compressionRate_g );
        // Encoding also advances one step per frame; the full-size image is encoded before the
        // thumbnail.
        e = snapshotFile_.doEncodingAsync();
        while (e.MoveNext()) {
            yield return null;
        }

        // スナップショットのサムネイルのエンコード作成
        thumbnailFile_ = new JPGEncoder( thumbnailTexture, thumbnailRate_g );
        e = thumbnailFile_.doEncodingAsync();
        while (e.MoveNext()) {
            yield return null;
        }

        // ステップ１完了
        isStep1Finish_ = true;
        
        // Encoding has finished and the caller holds its own copy, so both working textures are
        // destroyed.
        Destroy( tex );
        Destroy( thumbnailTexture );
    }

    /*! テクスチャの転送
    実態はただのサイズ違いの配列のコピー
    */
    private IEnumerator copyTexture( Texture2D src, Texture2D dst ) {
        int count = 1;
        for ( int y = 0; y < dst.height; y++ ) {
            // u and v run from 0 up to just below 1, e.g. row 54 of 108 samples v = 0.5, so each
            // thumbnail pixel takes a bilinear sample from the matching spot of the full screen.
            float v = (float)y / (float)dst.height;
            for ( int x = 0; x < dst.width; x++ ) {
                float u = (float)x / (float)dst.width;
                dst.SetPixel( x, y, src.GetPixelBilinear( u, v ) );
            }

            // count starts at 1, so the coroutine yields after rows 29, 59 and 89; a 108-row
            // thumbnail spends three extra frames.
            if ((count++ % 30) == 0) {
                yield return null;
            }
        }
        dst.Apply( false );
    }

    /*! 送信処理のコルーチン
        エラー管理には注意が必要
    */
    private IEnumerator OnUploadProcess() {
        // 投稿制限チェック
        IEnumerator e = onUploadCheck();
        while (e.MoveNext()) {
            yield return null;
        }
        // A failed check ends with (false, -1) before waiting for encoding or sending any image.
        if ((bool)e.Current == false) {
            endCallback_( (bool)e.Current, -1 );
            yield break;
        }

        // ステップ１をまだ実行中なら実行終了まで待つ
        while (isStep1Finish_ == false) {
            // Lets send be called while createSnapshot's encoding is still running.
            yield return null;
        }

        // 送信処理
        e = onUpload();
        while (e.MoveNext()) {
            yield return null;
        }
        Hashtable ret = (Hashtable)e.Current;
        
        // 終了
        if (ret == null) {
            endCallback_( false, -1 );
            yield break;
        }
        // JSON numbers arrive as double, so the id is unboxed as double before the int cast.
        endCallback_( true, (int)(double)ret["id"] );
    }

    private IEnumerator onUploadCheck() {
        // 送信フォーム
        WWWForm form = new WWWForm();
        form.AddField( "key", getKey1() );
        
        // 処理実行
        IEnumerator e = request( form );
        while (e.MoveNext()) {
            yield return null;
        }
        e = onError( (Hashtable)e.Current );
        while (e.MoveNext()) {
            yield return null;
        }
        yield return (bool)e.Current;
    }

    //! 送信処理
    private IEnumerator onUpload() {
        // 送信フォーム
        WWWForm form = new WWWForm();
        form.AddField( "key", getKey2() );
        // GetBytes is read here, which relies on OnUploadProcess having waited for isStep1Finish_.
        form.AddBinaryData( "picture", snapshotFile_.GetBytes(), "picture.jpg", "image/jpeg" );
        form.AddBinaryData( "thumbnail", thumbnailFile_.GetBytes(), "thumbnail.jpg", "image/jpeg" );
        
        // 処理実行
        IEnumerator e = request( form );
        while (e.MoveNext()) {
            yield return null;
        }
        Hashtable ret = (Hashtable)e.Current;
        e = onError( ret );
        while (e.MoveNext()) {
            yield return null;
        }

        // エラー処理成功
        if ((bool)e.Current) {
            // The response is yielded only when onError reported success.
            yield return ret;
        }
    }

    //! エラー処理
    private IEnumerator onError( Hashtable result ) {
        // チェック
        if ((bool)result["result"]) {
            // Success needs the boolean "result" field to be true; the error id is read only
            // otherwise.
            yield return true;
            yield break;
        }

        // エラー表示用
        MessageTableProxy msgTbl = Singleton<MessageTableProxy>.Instance;
        // For example, id 12 shows the maintenance message and 2 the daily-limit message; anything
        // else is inserted into the generic format.
        int id = (int)(double)result["error"];
        string msg = string.Empty;

        // 致命的なエラー
        if (id == maintenanceErrorId_g) {
            msg = msgTbl.getMessage("ERROR_MSG_UPLOADERMAINTENANCE");
        }

        // アップロード制限
        else if (id == uploadDaylyLimitErrorId_g) {
            msg = msgTbl.getMessage("ERROR_MSG_UPLOAD_DAYLY_LIMIT");
        }
        
        // その他エラー
        else {
            msg = string.Format( msgTbl.getMessage("ERROR_MSG_UPLOAD_ERROR"), id );
        }

        // エラーメッセージ表示ウィンドウ
        Hashtable messageHash = new Hashtable(){{"DirectMessage", msg}};
        // The window callback flips this flag, and the loop below keeps the coroutine suspended
        // until the message window is closed.
        var isFinish = false;
        ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.m,
                                                                       MessageWindow.MessageWindowType.c,
                                                                       messageHash, false, false, false,
                                                                       delegate ( WindowController.WindowResult res ) {
            isFinish = true;
        } );
        while (isFinish == false) {
            yield return null;
        }
        // Yielded last so callers reading Current see false after the window closes.
        yield return false;
    }

    //! 送信処理
    private IEnumerator request( WWWForm form ) {
        // 通信準備
        var config = ServiceLocator<Configs>.Instance;
        WWW www = null;
        
        for (int i = 0; i < retryCount_g; i++) {
            // Each attempt posts the form to Configs.ImageUploaderURL and is polled once per frame
            // until done.
            www = new WWW( config.ImageUploaderURL, form ); 
            while (www.isDone == false) {
                yield return null;
            }
            if (www.error != null) {
                Debug.Log(config.ImageUploaderURL + ":" + www.error);
                break;
            }
            if (www.error == null) {
                break;
            }
        } // for
        
        // If WWW fails, text can be empty rather than null, so both are treated as no response.
        if (string.IsNullOrEmpty(www.text)) {
            // Shaped like a server failure so onError handles a missing reply the same way,
            // through the generic message with id 11.
            yield return new Hashtable { {"result", false}, {"error", 11d} };
            yield break;
        }
        Debug.Log(config.ImageUploaderURL + ":" + www.text);
        
        // 通信結果
        yield return MiniJSON.JsonDecode( www.text );
    }

    private string getKey( string[] ids ) {
        string key = string.Empty;
        string ret = string.Empty;
        foreach (var id in ids) {
            // Joins id=value pairs with commas, e.g. ts 100, user A and step 1 give
            // "ts=100,user=A,step=1", which Configs.encode then turns into the key.
            ret += key + string.Format( "{0}={1}", id, (string)parameter_[id] );
            key = ",";
        }
        Debug.Log( "snapshot: key = " + ret );

        return Configs.encode( ret );
    }

    private string getKey1() {
        string[] ids = { "ts", "user", "step" };
        // step is written into parameter_ before joining, so the key reflects the current stage.
        parameter_["step"] = "1";
        return getKey( ids );
    }

    private string getKey2() {
        string[] ids = { "ts", "user", "step", "lvl", "prefecture", "concept", "castle" };
        // Step 2 covers all seven fields that send stored.
        parameter_["step"] = "2";
        return getKey( ids );
    }

    public void destroy( EndCallback callback ) {
        // Replaces any upload callback; it is invoked with (true, 0) once cleanup completes.
        endCallback_ = callback;
        StartCoroutine( "waitUnloadTexture" );
    }

    /*! スナップショットの後始末
        スクショを削除する。
        スクショを閉じるので、アセットを念のため下ろす
     */
    private IEnumerator waitUnloadTexture() {
        _dispose();

        snapshotTexture_ = null;

        // Unloading is awaited frame by frame so the dropped snapshot texture can be released
        // before the garbage collection below.
        var resourceUnloadOperation = Resources.UnloadUnusedAssets();
        while (resourceUnloadOperation.isDone == false) {
            yield return null;
        }

        System.GC.Collect();
        // Waiting for finalizers between two collections lets the second pass reclaim objects that
        // finalizers released.
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        endCallback_( true, 0 );

        // Destroying the GameObject triggers OnDestroy, which runs dispose again; the encoder
        // fields are already null by then.
        Destroy( gameObject );
        yield return false;
    }

    //! 破棄
    private void _dispose() {
        // Each encoder is checked, disposed and cleared separately, so a second call skips any
        // already released.
        if (snapshotFile_ != null) {
            snapshotFile_.Dispose();
            snapshotFile_ = null;
        }

        if (thumbnailFile_ != null) {
            thumbnailFile_.Dispose();
            thumbnailFile_ = null;
        }
    }

    //! 破棄
    public void dispose() {
        // Stops any capture or upload first so no coroutine touches the encoders after they are
        // disposed.
        StopAllCoroutines();

        if (snapshotFile_ != null ||
            thumbnailFile_ != null) {
            _dispose();
        }
    }

    //! 後始末 
    void OnDestroy() {
        dispose();

        // テクスチャはDestroy使わない(読み込みしなおしでどうにかなるため)
        snapshotTexture_ = null;
    }

    void OnGUI() {
    }

}
