// Test double for one of the game's in-house interstitials (an InternalInterstitial that the
// InternalInterstitialAdapter finds by reflection): it can show when the test says so.
public class TestHouseAd : InternalInterstitial
{
	public static bool Available;
	public static TestHouseAd Last;

	public override string Identifier { get { return "TestHouseAd"; } }

	public override bool can_show() { return Available; }

	public override void show(string placement_alias, string placement_id)
	{
		Last = this;
		base.show(placement_alias, placement_id);
	}
}
