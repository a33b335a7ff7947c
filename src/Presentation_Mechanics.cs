/*
 * On start, tints the sample hex cell's material through "_TintColor" and gives the icon its main
 * and border textures; nothing happens without a sample cell.
 */
using UnityEngine;

public class Presentation_Mechanics : MonoBehaviour
{

    [SerializeField]
    private GameObject m_sampleHexcell;
    [SerializeField]
    private Color m_hexcellColor;
    [SerializeField]
    private Texture m_hexcellTexture;
    [SerializeField]
    private Texture m_hexcellBorderTexture;
    [SerializeField]
    private GameObject m_hexcellIcon;

	// Use this for initialization
	void Start () {
	    if (m_sampleHexcell)
        {
            m_sampleHexcell.renderer.material.SetColor("_TintColor", m_hexcellColor);
            // The icon is used whenever the sample cell is set, so both must be assigned together.
            m_hexcellIcon.renderer.material.SetTexture("_BorderTex", m_hexcellBorderTexture);
            m_hexcellIcon.renderer.material.mainTexture = m_hexcellTexture;
        }
	}
}
