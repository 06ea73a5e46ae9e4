// Stand-in for the lab framework's asset bundle loader; it loads through UnityEngine.Resources.
using System;
using UnityEngine;

namespace RalvoRo
{
    public class ElementAssetLoader : IDisposable
    {
        private readonly string _bundleName;

        public ElementAssetLoader(string bundleName)
        {
            _bundleName = bundleName;
        }

        // An asset of the bundle, read from Resources/<bundle>/<name>.
        public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
        {
            return Resources.Load(_bundleName + "/" + assetName) as T;
        }

        public void Dispose()
        {
        }
    }
}
