/*
 * Reads music entries from music.json and keeps in-memory volume overrides that take precedence
 * over the table's volume. setVolume stores an override keyed by the CRC32 of the music key, and
 * getVolume checks those overrides before it falls back to the table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 音楽テーブルを参照するクラス.
/// </summary>
public class MusicTableAccessor : TableAccessorCore {
	#region Fields
	/// <summary>
	/// テーブル名.
	/// </summary>
	private const string tableFilename_g = "music.json";

	/// <summary>
	/// 音楽のボリューム情報
	/// </summary>
	private Dictionary<uint, float> volume_ = new Dictionary<uint, float>();
	#endregion // Fields
	
	#region Methods
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public MusicTableAccessor()
	{
		this.setup();
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup() {
		this.reset(tableFilename_g, "music");
	}
	
	/**
	 * 音楽ファイル名を得る */
	public string getFileName(string key)
	{
		Hashtable item = get(key);
		if (item == null) {
			return string.Empty;
		}
		return (string)item["fileName"];
	}

	/// <summary>
	/// ボリュームを取得
	/// </summary>
	/// <returns>ボリューム</returns>
	/// <param name="key">指定のkey</param>
	public float getVolume(string key) {
		uint crc = CRC32.Compute(key);
		
		float volume = 0.0f;

		// An override set through setVolume wins over the table value; with no override, a key
		// with no row yields full volume 1.0.
		bool result = this.volume_.TryGetValue(crc, out volume);
		if (result == true) {
			return volume;
		}
		
		Hashtable item = get(key);
		if (item == null) {
			return 1.0f;
		}
		
		return (float)((double)item["volume"]);
	}

	/// <summary>
	/// ボリュームの変更
	/// </summary>
	public void setVolume(string key, float volume) {
		// Overrides are held only in memory and never written back to the table; keys are stored
		// as CRC32 hashes, not as strings.
		uint crc = CRC32.Compute(key);
		if (this.volume_.ContainsKey(crc) == true) {
			this.volume_[crc] = volume;
			return;
		}
		this.volume_.Add(crc, volume);
	}
	#endregion
}
