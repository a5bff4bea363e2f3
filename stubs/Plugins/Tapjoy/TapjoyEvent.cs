// Stand-in for the Tapjoy SDK's event type: the game only names it in the ITapjoyEvent callbacks,
// which nothing here ever raises (there is no Tapjoy account on this host).
public class TapjoyEvent
{
}
