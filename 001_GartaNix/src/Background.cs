/*
 * Advances a timer by unscaled frame time and feeds it to the material's _MyTime value; on LOW
 * quality it wraps by maxTime so it stays bounded.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	Material bgMaterial;
	[SerializeField, ReadOnly] float m_timer;
	[SerializeField] float maxTime = 5;

	void Awake()
	{
		bgMaterial = GetComponent<Renderer>().material;
	}

	void Update()
	{
		m_timer += Time.unscaledDeltaTime;
        if (GraphicProfiler.GetQualityLevel() == GraphicProfiler.QualityLevel.LOW)
        {
            if (m_timer > maxTime)
            {
                m_timer -= maxTime;
            }
        }
		bgMaterial.SetFloat("_MyTime", m_timer);
	}
}
