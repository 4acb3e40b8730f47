/*
 * Gives UI hooks for one tutorial page. Play restarts the animator's "play" state from its
 * beginning, and EnableCloseButton shows the close button.
 */
using UnityEngine;

public class TutorialPage : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private GameObject m_closeButton;



    public void Play()
    {
        m_animator.Play("play", 0, 0f);

    }

    public void Stop()
    {
    }

    public void EnableCloseButton()
    {
        m_closeButton.SetActive(true);
    }
      

}
