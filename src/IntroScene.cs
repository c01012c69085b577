/*
 * Intro trigger. At start it stops and disables the music. Once the player starts running, it
 * letterboxes the screen and takes away control. When the player reaches this trigger, music,
 * control and the full screen return, and the trigger destroys itself.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class IntroScene : MonoBehaviour
{
    private PlatformPlayer _player;
    private PlayerControls _pControls;
    private PlatformMenu _gui;
    private MusicHandler _music;

    private void Awake()
    {
        _player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
        _pControls = _player.GetComponent<PlayerControls>();

        _gui = GameObject.FindWithTag("Level").GetComponent<PlatformMenu>();

        _music = GameObject.Find("MusicHandler").GetComponent<MusicHandler>();
    }

    private void Start()
    {
        _music.audio.Stop();
        _music.enabled = false;

        _player.OnPlayerStarted += delegate
        {
            _gui.LetterBox();
            _pControls.enabled = false;
        };

        StartCoroutine(StartDelay());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _music.enabled = true;
            _music.Play();

            _player.GetComponent<PlayerControls>().enabled = true;
            _gui.UnLetterBox();
            Destroy(gameObject);
        }
    }

    private IEnumerator StartDelay()
    {
        // Starts after the OnPlayerStarted handler above is attached, so beginning the run brings
        // up the letterbox.
        yield return new WaitForSeconds(0.1f);
        _player.BeginRun();
    }
}
