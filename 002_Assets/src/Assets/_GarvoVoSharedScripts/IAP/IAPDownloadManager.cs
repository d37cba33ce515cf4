/*
 * Loads in-app-purchase images as Texture2D through a three-step lookup: a texture bundled in
 * Resources, then a PNG in the local iapcache folder, then an HTTP download from the content
 * server that is written into that folder for later calls. Every lookup returns a promise, and
 * Start creates the cache folder that the read and write steps use.
 */
namespace Assets._GarvoVoSharedScripts.IAP
{
    using _GarvoVoLibs;

    using BestHTTP;

    using Promises;

    using UnityEngine;
    using Assets.__garvoVoVNext.Identity.IdentityManager;

    public class IAPDownloadManager : zfMonoBehaviourSingleton<IAPDownloadManager>
    {
        /// <summary>
        /// Relative folder name used as the cache root; each cached file is stored as piccache +
        /// "/" + id with a .png ending.
        /// </summary>
        private string piccache = "iapcache";

        /// <summary>
        /// Reachable from the component's Inspector context menu; it empties the cache folder but
        /// keeps the folder itself, so later downloads can still be written.
        /// </summary>
        [ContextMenu("ClearCache")]
        void ClearCache()
        {
            UnifiedIO.Directory.DeleteContents(this.piccache);
        }

        private void Start()
        {
            UnifiedIO.Directory.Create(this.piccache);
        }

        /// <summary>
        /// Previews are separate images named after the product id; for example "sword" is looked
        /// up as "sword.preview", and then as "sword.preview.png" in the cache and on the server.
        /// </summary>
        public Promise<Texture2D> GetPreview(string id)
        {
            id = id + ".preview";
            return this.GetIAP(id);
        }

        /// <summary>
        /// The promise resolves with the texture or rejects without a reason; callers cannot tell a
        /// missing file from a bad image or a network error.
        /// </summary>
        public Promise<Texture2D> GetIAP(string id)
        {
            // The download folder depends on the current game, for example BaseUrlContent + "abc"
            // + "-iap/" when GamePrefix is "abc".
            string dlpath = WebServiceHelper._.BaseUrlContent + garvoVoIdentityManagervNext._.GamePrefix + "-iap/";

            var def = new Deferred<Texture2D>();
            // This handler is attached before any Resolve or Reject call, including the ones that
            // run synchronously in the Resources and cache branches.
            def.Always(() =>
            {
                Resources.UnloadUnusedAssets();
            });

            // The Resources lookup uses the id as given, before ".png" is added, because Resources
            // paths carry no file extension.
            var tex = Resources.Load<Texture2D>(id);
            if (tex != null)
            {
                        def.Resolve(tex);
            }
            else
            {

                // The extension is added only when missing, so "x" and "x.png" both map to the
                // same cache file and URL.
                if (!id.EndsWith(".png"))
                {
                    id = id + ".png";
                }

                if (UnifiedIO.File.Exists(this.piccache + "/" + id))
                {
                    global::_GarvoVoLibs.Db.Log("File exixts: " + id, this);
                    byte[] imageBytes = UnifiedIO.File.ReadBytes(this.piccache + "/" + id);
                    // The 256x256 size is only a starting size; LoadImage replaces the texture's
                    // size and contents with those of the decoded image.
                    var texture = new Texture2D(256, 256, TextureFormat.ARGB32, true);

                    
                    bool isLoaded = texture.LoadImage(imageBytes);
                    if (isLoaded)
                    {
                        def.Resolve(texture);
                    }
                    else
                    {
                        def.Reject();
                    }
                }
                else
                {
                    var uri = new System.Uri(dlpath + id);
                    global::_GarvoVoLibs.Db.Log("Try to download iapcontent: " + uri, this);
                    // This callback runs when the request ends; only Finished with a success
                    // response and decodable bytes resolves, and every other handled outcome
                    // rejects.
                    var request = new HTTPRequest(uri, (req, resp) =>
                    {
                        Debug.Log("Requeststate: " + req.State);

                        switch (req.State)
                        {
                            case HTTPRequestStates.Finished:
                                if (resp.IsSuccess)
                                {
                                    var texture = new Texture2D(256, 256, TextureFormat.ARGB32, true);
                                    var isLoaded = texture.LoadImage(resp.Data);
                                    if (isLoaded)
                                    {
                                        // The bytes are cached only after they decode, so an
                                        // unreadable response is never stored; a failed write is
                                        // logged and the texture is still returned.
                                        try
                                        {
                                            UnifiedIO.File.WriteBytes(this.piccache + "/" + id, resp.Data);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            global::_GarvoVoLibs.Db.LogException("WriteBytes Exception", ex, this);
                                        }

                                        def.Resolve(texture);
                                    }
                                    else
                                    {
                                        def.Reject();
                                    }
                                }
                                else
                                {
                                    def.Reject();
                                }

                                break;
                            case HTTPRequestStates.Error:
                            case HTTPRequestStates.Aborted:
                            case HTTPRequestStates.ConnectionTimedOut:
                            case HTTPRequestStates.TimedOut:
                                def.Reject();
                                break;
                        }
                    });
                    request.Send();
                }
            }

            return def.Promise();
        }
    }
}
