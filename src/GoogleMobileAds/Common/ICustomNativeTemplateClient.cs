/*
 * Declares access to a custom native template ad: its template ID, text and image assets by key,
 * per-asset clicks and impressions.
 */
namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
