/*
 * The confirm button closes the popup, then forces a download of whichever asset bundle is being
 * waited for. The active festival's bundle is checked before the tournaments bundle, so it wins if
 * both are waiting.
 */
using UnityEngine;

public class PopupAssetBundle : PopupBase
{
    public PopupAssetBundle() { }

    public void on_confirm_click()
    {
        dismiss(UISource.PopupAssetBundleButtonConfirm);

        if (FestivalManager.IsWaitingForAssetBundle)
        {
            AssetBundleManager.force_download_asset_bundle(EnumHelper.get_asset_bundle_type(FestivalManager.ActiveFestivalType));
        }
        else if (TournamentManager.IsWaitingForAssetBundle)
        {
            AssetBundleManager.force_download_asset_bundle(AssetBundleType.Tournaments);
        }
    }
}
