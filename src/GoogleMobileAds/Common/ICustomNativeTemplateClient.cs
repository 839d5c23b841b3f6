/*
 * Contract for reading one loaded custom-template native ad's assets by key, and for reporting its
 * clicks and impressions back.
 */
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        String GetTemplateId();

        byte[] GetImageByteArray(String key);

        List<string> GetAvailableAssetNames();

        String GetText(String key);

        void PerformClick(String assetName);

        void RecordImpression();
    }
}
