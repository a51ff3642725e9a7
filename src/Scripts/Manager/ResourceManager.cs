/*
 * Serves inspector-assigned sprites, lane materials, box textures and bot portraits by name. When
 * nothing matches it falls back to a blank 2x2 sprite or texture, the default user sprite, or null
 * for materials. It also loads and instantiates Resources prefabs, returns objects to their pool
 * or destroys them, and fills a UI Image from a downloaded image or from a bot sprite named by the
 * same string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
    #region 게임 리소스
    
    [SerializeField]
    private Sprite m_UserDefault;

    [SerializeField]
    private List<Sprite> m_PreLoadSprites = new List<Sprite>();

    [SerializeField]
    private List<Material> m_LaneMaterials = new List<Material>();

    [SerializeField]
    private List<Texture> m_BoxTextures = new List<Texture>();
    
    /// <summary>
    /// Bot portraits, matched by sprite name in GetRandomBot and coRequestUserImage.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_BotSpirtes = new List<Sprite>();
    
    public List<Sprite> PreLoadSprites
    {
        set { this.m_PreLoadSprites = value; }
        get { return this.m_PreLoadSprites; }
    }
    
    public List<Sprite> BotSprites
    {
        set { this.m_BotSpirtes = value; }
        get { return this.m_BotSpirtes; }
    }
    
    #endregion
    
    #region 초기화
    
    public override void Init()
    {
       
    }
    
    #endregion
    
    #region 로드
    
    /// <summary>
    /// 파일을 읽어서 텍스쳐를 리턴해준다
    /// </summary>
    /// <returns>The texture.</returns>
    /// <param name="path">Path.</param>
    Texture2D LoadTexture( string path )
    {
        //Load image
        Texture2D newImage = Resources.Load( path ) as Texture2D;

        // Resources.Load gives null for an unknown path and the as cast gives null for a
        // non-texture asset; either way a blank 2x2 texture is returned.
        if( newImage == null )
        {
            newImage = new Texture2D( 2, 2 );
        }

        return newImage;
    }

    /// <summary>
    /// 스프라이트를 리턴해준다.
    /// 있다면 사전에 로딩된 스프라이트, 없다면 빈 스프라이트
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="fileName">File name.</param>
    public Sprite GetSprite( string fileName)
    {
        // Drops any folder part before matching, so "UI/Icons/Coin" is compared as "Coin" against
        // each sprite's texture name, ignoring case.
        fileName = System.IO.Path.GetFileName(fileName);
        
        for(var i = 0; i < m_PreLoadSprites.Count; i++)
        {
            if(m_PreLoadSprites[i].texture.name.ToLower() == fileName.ToLower())
            {
                return m_PreLoadSprites[i];
            }
        }

        // Each miss creates a new blank texture and sprite; nothing is cached.
        Texture2D tex = new Texture2D( 2, 2 );

        Rect newRect = new Rect( 0.0f, 0.0f, tex.width, tex.height );

        Sprite newSprite = Sprite.Create( tex, newRect, new Vector2( 0.5f, 0.5f ) );
        return newSprite;
    }

    public Sprite GetSpriteUserDefault()
    {
        return m_UserDefault;
    }

    /// <summary>
    /// 미리 로딩된 데이터를 기준으로 머테리얼을 리턴한다
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="name">Name.</param>
    public Material GetLaneMaterial(string name)
    {
        // Exact, case-sensitive name match; null when no material has that name.
        for (int i = 0; i < m_LaneMaterials.Count; i++)
        {
            if (m_LaneMaterials[i].name == name)
            {
                return m_LaneMaterials[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 미리 로딩된 데이터를 기준으로 텍스쳐를 리턴한다.
    /// </summary>
    /// <returns>The box texture.</returns>
    /// <param name="name">Name.</param>
    public Texture GetBoxTexture( string name )
    {
        for( int i = 0; i < m_BoxTextures.Count; i++ )
        {
            if( m_BoxTextures[i].name == name )
            {
                return m_BoxTextures[i];
            }
        }

        // Unlike GetLaneMaterial, a miss yields a new blank 2x2 texture rather than null.
        return new Texture2D( 2, 2 );
    }

    public void Unload(GameObject go)
    {
        // Objects carrying a PoolObject go back to their pool instead of being destroyed, so
        // Unload suits anything that may have come from a pool.
        PoolObject poolObject = go.GetComponent<PoolObject>();

        if (poolObject != null)
        {
            poolObject.Despawn();
        }
        else
        {
            Destroy(go);
        }
    }
    
    public GameObject LoadPrefab(string filePathName)
    {
        // Only loads the asset; null when nothing is at the path or the asset is not a GameObject.
        GameObject prefab = Resources.Load(filePathName) as GameObject;
        return prefab;
    }
    
    public GameObject Instantiate(GameObject prefab, Transform parent = null, bool worldPositionStays = false)
    {
        GameObject go = GameObject.Instantiate(prefab);
        
        if (parent != null)
        {
            // With worldPositionStays false by default, the clone keeps its prefab-local position,
            // rotation and scale under the new parent.
            go.transform.SetParent(parent, worldPositionStays);
        }
        
        return go;
    }

    public GameObject LoadAndInstantiate(string path, Transform parent = null, bool worldPositionStays = false)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        GameObject instance = null;
        
        if (prefab != null)
        {
            instance = GameObject.Instantiate(prefab);
        }
        else
        {
            // When no prefab is found the path is logged and a cube takes its place, so callers
            // always get an object back.
            Debug.LogError(path);
            instance = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }
        
        if (parent != null)
        {
            instance.transform.SetParent(parent, worldPositionStays);
        }

        return instance;
    }

    /// <summary>
    /// 국기 스프라이트를 리턴해준다.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="country">Country.</param>
    public Sprite GetFlag(string country)
    {
        for(var i = 0; i < m_PreLoadSprites.Count; i++)
        {
            // Country codes match ignoring case, so "KR" looks for a texture named flag_kr; an
            // unknown code falls back to flag_world, then to a blank sprite.
            if(m_PreLoadSprites[i].texture.name.ToLower() == "flag_" + country.ToLower())
            {
                return m_PreLoadSprites[i];
            }
        }
        
        for(var i = 0; i < m_PreLoadSprites.Count; i++)
        {
            if(m_PreLoadSprites[i].texture.name.ToLower() == "flag_world")
            {
                return m_PreLoadSprites[i];
            }
        }
        
        Texture2D tex = new Texture2D( 2, 2 );

        Rect newRect = new Rect( 0.0f, 0.0f, tex.width, tex.height );

        Sprite newSprite = Sprite.Create( tex, newRect, new Vector2( 0.5f, 0.5f ) );

        return newSprite;
    }

    /// <summary>
    /// 봇 스프라이트를 리턴해준다.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="exceptBots">Except bots.</param>
    public Sprite GetRandomBot(List<string> exceptBots)
    {
        List<Sprite> selectedSprite = new List<Sprite>();
        
        // Keeps every bot sprite whose name is not in exceptBots, then draws one; the integer
        // Random.Range excludes its upper bound, so every kept index can be picked.
        for(var i = 0; i < m_BotSpirtes.Count; i++)
        {
            bool finded = false;
            
            for (var j = 0; j < exceptBots.Count; j++)
            {
                if (m_BotSpirtes[i].name == exceptBots[j])
                {
                    finded = true;
                    break;
                }
            }

            if (!finded)
            {
                selectedSprite.Add(m_BotSpirtes[i]);
            }
        }

        if (selectedSprite.Count > 0)
        {
            int index = Random.Range(0, selectedSprite.Count);
            return selectedSprite[index];
        }
        
        // Reached when every bot is excluded or none are assigned.
        return m_UserDefault;
    }
    
    /// <summary>
    /// 서버로부터 이미지를 다운로드한다.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="imageUrl">Image URL.</param>
    public void RequestUserImage(Image target, string imageUrl)
    {
        StartCoroutine(coRequestUserImage(target,imageUrl));
    }

    IEnumerator coRequestUserImage( Image target , string imageUrl )
    {
        // Any string containing http or ftp anywhere, ignoring case, is downloaded; anything else
        // is taken as a bot sprite name.
        if (imageUrl.ToLower().Contains("http") || imageUrl.ToLower().Contains("https") || imageUrl.ToLower().Contains("ftp"))
        {
            WWW www = new WWW(imageUrl);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // A null target skips building a sprite from the download.
                Texture2D texture = target != null ? www.texture : null;
                if( texture != null )
                {
                    Rect rec = new Rect( 0.0f, 0.0f, texture.width, texture.height );
                    // The sprite spans the whole downloaded texture with a centered pivot.
                    Sprite profile = Sprite.Create( texture , rec, new Vector2(0.5f, 0.5f) );
                    target.sprite = profile;
                }
            }
            else
            {
                if( target != null )
                {
                    // A download error shows the default user sprite.
                    target.sprite = m_UserDefault;
                }
            }
            www.Dispose();
        }
        else
        {
            bool finded = false;

            for(var i = 0; i < m_BotSpirtes.Count; i++)
            {
                // Exact, case-sensitive name match; a name with no bot sprite shows the default
                // user sprite.
                if(m_BotSpirtes[i].name == imageUrl)
                {
                    if( target != null )
                    {
                        target.sprite = m_BotSpirtes[i];
                        finded = true;
                    }
                    break;
                }
            }

            if (!finded && target != null)
            {
                target.sprite = m_UserDefault;
            }
        }

        yield return null;
    }
    
    #endregion
    
    public void ForceDestroy(GameObject go)
    {
        // Destroys directly, bypassing the pool check in Unload.
        Destroy(go);
    }

    public void ForceDestroyImmediate(GameObject go)
    {
        // Removes the object at once instead of at the end of the frame as Destroy does.
        DestroyImmediate(go);
    }
}
