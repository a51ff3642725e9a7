/*
 * Exposes a public run on this component that only forwards to the assigned roulette's run.
 */
using UnityEngine;

public class UIGameRouletteAnimationEvent : MonoBehaviour
{
    [SerializeField]
    private UIGameRoulette m_roulette;

	public void run()
    {
        m_roulette.run();
    }
}
