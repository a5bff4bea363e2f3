using UnityEngine;


/// ストラテジーの戦況ログ
public class StrategyResultWindow : WindowBase {
}
