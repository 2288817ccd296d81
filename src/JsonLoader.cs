/*
 * On Start, parses the assigned JSON text asset and logs the name of each element of every
 * top-level array, so each root value must be an array of objects.
 */
using UnityEngine;
using LitJson;

public class JsonLoader : MonoBehaviour {
    public TextAsset m_textAsset;
    JsonData m_jsonRoot;
	// Use this for initialization
	void Start () {
        if (m_textAsset != null)
        {
            m_jsonRoot = JsonMapper.ToObject(m_textAsset.text);
           foreach (string item in m_jsonRoot.Keys)
            {
                for (int i = 0; i < m_jsonRoot[item].Count; i++)
                {
                    Debug.Log(m_jsonRoot[item][i]["name"].ToString());
                }
            }


          

        }
	}
	
	
}
