/*
 * Loads a JSON table of texts keyed by integer id once, then answers lookups, using the id itself
 * as the text when there is no entry. A missing or unparsable file leaves an empty table rather
 * than null. Init therefore does not retry, and every lookup returns the id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// String table: Resources/Local/Local.txt, a JSON object {"id": "text"}.
/// </summary>
public class LocalManager : SingletonMonoBehaviour<LocalManager>
{
    private Dictionary<int, string> m_Texts;

    public override void Init()
    {
        if (m_Texts != null)
        {
            return;
        }

        m_Texts = new Dictionary<int, string>();

        TextAsset asset = Resources.Load<TextAsset>("Local/Local");
        if (asset == null)
        {
            Debug.LogError("not exist file: Local/Local");
            return;
        }

        try
        {
            // JSON keys are strings that are converted to int. A key that is not an integer fails
            // the whole parse, and the catch below handles it.
            var texts = JsonConvert.DeserializeObject<Dictionary<int, string>>(asset.text);
            if (texts != null)
            {
                m_Texts = texts;
            }
        }
        catch (JsonException e)
        {
            Debug.LogError(e.Message + " FileName:Local");
        }
    }

    public string GetText(int id)
    {
        if (m_Texts == null)
        {
            Init();
        }

        string text;
        if (m_Texts.TryGetValue(id, out text))
        {
            return text;
        }

        // An unknown id, such as 1001, yields "1001".
        return id.ToString();
    }
}
