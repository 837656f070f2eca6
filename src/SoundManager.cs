/*
 * Plays background music and sound effects through one AudioSource, each gated by a music or sound
 * switch saved in PlayerPrefs. OnEnable loads both switches, defaulting to on, pushes them to two
 * pairs of toggle buttons, and starts the music. The toggle handlers flip a switch, save it at
 * once, and resync both buttons of the pair; the music toggle also starts or stops the loop.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip bgMusic;
    public AudioClip cannonSound;
    public AudioClip coinSound;
    public AudioClip jumpSound;
    public AudioClip gameStart;
    public GameObject music1;
    public GameObject music2;
    public GameObject sound1;
    public GameObject sound2;
    private AudioSource audioSource;
    private bool isMusicOn;
    private bool isSoundOn;

    private void OnEnable() {
        isMusicOn = (PlayerPrefs.GetInt("music", 1) == 1) ? true : false;
        isSoundOn = (PlayerPrefs.GetInt("sound", 1) == 1) ? true : false;
        sound1.GetComponent<tk2dUIToggleButton>().IsOn = isSoundOn;
        sound2.GetComponent<tk2dUIToggleButton>().IsOn = isSoundOn;
        music1.GetComponent<tk2dUIToggleButton>().IsOn = isMusicOn;
        music2.GetComponent<tk2dUIToggleButton>().IsOn = isMusicOn;
        audioSource = transform.GetComponent<AudioSource>();
        BackGroundMusic();
    }

	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
	
	/// <summary>
	/// Because it is private, it is reachable by name through SendMessage; WheelCatchScript sends
	/// "Jump" to the main camera's object this way.
	/// </summary>
	private void MusicOnOff ()
	{
		this.isMusicOn = !this.isMusicOn;
		PlayerPrefs.SetInt("music", (this.isMusicOn ? 1 : 0));
		PlayerPrefs.Save();
        music1.GetComponent<tk2dUIToggleButton>().IsOn = isMusicOn;
        music2.GetComponent<tk2dUIToggleButton>().IsOn = isMusicOn;
        if (this.isMusicOn) {
			BackGroundMusic();
		}
		else {
			StopBgSound();
		}
	}

    /// <summary>
    /// This only gates later one-shot effects; a clip that is already playing is not stopped.
    /// </summary>
    private void SoundOnOff() {
        this.isSoundOn = !this.isSoundOn;
        PlayerPrefs.SetInt("sound", (this.isSoundOn ? 1 : 0));
        PlayerPrefs.Save();
        sound1.GetComponent<tk2dUIToggleButton>().IsOn = isSoundOn;
        sound2.GetComponent<tk2dUIToggleButton>().IsOn = isSoundOn;
    }
	
	private void CanonFire ()
	{
		if (this.isSoundOn) {
			// PlayOneShot layers the effect over the looping background clip instead of replacing
			// it.
			this.audioSource.PlayOneShot(this.cannonSound);
		}
	}

	private void gameStartFn ()
	{
		if (this.isSoundOn) {
			this.audioSource.PlayOneShot(this.gameStart);
		}
	}
	
	private void Jump ()
	{
		if (this.isSoundOn) {
			this.audioSource.PlayOneShot(this.jumpSound);
		}
	}
	
	private void Coin ()
	{
		if (this.isSoundOn) {
			this.audioSource.PlayOneShot(this.coinSound);
		}
	}
	
	private void BackGroundMusic ()
	{
		if (this.isMusicOn) {
            this.audioSource.clip = this.bgMusic;
			this.audioSource.loop = true;
			this.audioSource.Play();
		}
	}
	
	private void StopBgSound ()
	{
		this.audioSource.Stop();
	}
}
