/*
 * Runs one round of the runner game: a Space press while the round is over resets lives and score
 * and shows the standing dino, collisions passed in from Dino refill jumps, cost lives or apply
 * item effects, and zero lives ends the round. The four dino objects (standing, sliding, flying,
 * dead) are swapped by turning one on and the others off. Timed effects run as coroutines: an item
 * effect lasts _itemTime ticks of _delay seconds before ResetItem undoes it, and a slide lasts
 * until its tick counter runs out or the jump key is pressed, signalled through the shared
 * _resetDino flag. _gameEnd and _rocketActive gate input in Update, and SegmentControl and Status
 * poll IsGameEnd and GetLives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private float _speed = 3f;
    [SerializeField] private int _maxJumps = 2;
    [SerializeField] private int _itemTime = 10;
    [SerializeField] private SpawnManager _spawnManager;


    [Header("Game Objects")]
    [SerializeField] private Dinos _dinos;
    [SerializeField] private Screens _screens;
    [SerializeField] private Camera _camera;

    /// <summary>
    /// Base jump impulse per remaining jump; FastForward and Hourglass overwrite it and ResetItem
    /// restores _speed.
    /// </summary>
    private float _currSpeed = 3f;
    private float _delay = 1f;

    private int _maxLives = 3;
    private int _livesLeft = 3;
    private int _jumpsLeft;
    private int _itemTimeLeft;
    /// <summary>
    /// Counted down in ticks of 0.1 seconds by ResetSliding, so 20 gives about two seconds of
    /// sliding.
    /// </summary>
    private float _slidingTime = 20f;
    private float _slidingTimeLeft;

    /// <summary>
    /// Cleared when a slide starts; KeyListener sets it when the jump key is pressed and
    /// ResetSliding sets it when its countdown ends, and ChangeDinoSliding only shows the sliding
    /// dino while it is still false.
    /// </summary>
    private bool _resetDino = true;

    private KeyCode _jumpKey = KeyCode.UpArrow;
    private KeyCode _slideKey = KeyCode.DownArrow;

    /// <summary>
    /// Starts true so the start screen waits for Space and no movement input is read.
    /// </summary>
    private bool _gameEnd = true;
    private bool _rocketActive = false;

    private Quaternion _initialRotation;

    // Start is called before the first frame update
    void Start()
    {
        transform.position = new Vector3(-3f, 0.55f, 0f);
        _jumpsLeft = _maxJumps;
        _currSpeed = _speed;
        _initialRotation = transform.rotation;
        foreach (Transform dino in _dinos.GetDinos())
        {
            dino.gameObject.SetActive(false);
        }
        _screens.start.SetActive(true);
        _screens.gameover.SetActive(false);
        _screens.status.SetActive(false);
        _gameEnd = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Space only starts a round while _gameEnd is true; all four dinos are turned off before
        // the standing one is turned on, clearing a dead or flying dino left over from the
        // previous round.
        if (_gameEnd && Input.GetKeyDown(KeyCode.Space))
        {
            _gameEnd = false;
            _livesLeft = _maxLives;
            _screens.status.GetComponent<Status>().ResetScore();
            _screens.status.SetActive(true);
            _screens.start.SetActive(false);
            _screens.gameover.SetActive(false);
            foreach (Transform dino in _dinos.GetDinos())
            {
                ChangeDino(dino, false);
            }
            ChangeDino(_dinos.standingDino, true);
        }
        // Jump and slide keys are ignored during the rocket effect and between rounds.
        if (!_rocketActive && !_gameEnd)
        {
            Jumping();
            Sliding();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    void Jumping()
    {
        if (Input.GetKeyDown(_jumpKey) && _jumpsLeft > 0)
        {
            // The impulse scales with jumps left: with _speed 3 and _maxJumps 2 the first jump
            // pushes 6 upward and the second 3. Jumps refill only on Ground contact in Collision.
            _dinos.standingDino.GetComponent<Rigidbody>().AddForce((Vector3.up * _currSpeed) * _jumpsLeft, ForceMode.Impulse);
            _jumpsLeft -= 1;
        }
    }

    void Sliding()
    {
        if (Input.GetKeyDown(_slideKey))
        {
            // Both coroutines run side by side: ChangeDinoSliding pushes the dino down and swaps
            // in the sliding dino, while ResetSliding counts the slide down and swaps back. A new
            // press restarts the shared _slidingTimeLeft.
            StartCoroutine(ChangeDinoSliding());
            _slidingTimeLeft = _slidingTime;
            StartCoroutine(ResetSliding());
        }
    }

    public void Collision(Collision other)
    {
        if (_jumpsLeft != _maxJumps && other.gameObject.tag == "Ground")
        {
            _jumpsLeft = _maxJumps;
        }
        if (other.gameObject.tag == "Obstacle")
        {
            _livesLeft -= 1;
        }
        // Tags starting with ITEM:: are pickups. SetItemActive(true) stops SpawnManager from
        // spawning another item; instant items (Coin, Heart, Damage) clear it at once, timed ones
        // through ResetItem. Destroy takes effect at the end of the frame, so the tag can still be
        // read in the switch.
        if (other.gameObject.tag.Contains("ITEM::"))
        {
            _spawnManager.SetItemActive(true);
            Destroy(other.gameObject);
            switch (other.gameObject.tag)
            {
                case "ITEM::Rocket":
                    _rocketActive = true;
                    Transform[] dinos = _dinos.GetDinos();
                    for (int i = 0; i < dinos.Length; i++)
                    {
                        ChangeDino(dinos[i], false);
                    }
                    ChangeDino(_dinos.flyingDino);
                    // Rocket scrolls the world at 25 times base speed and shows only the flying
                    // dino until ResetItem.
                    _spawnManager.ChangeSpeed(25f);
                    StartCoroutine(ResetItem());
                    break;
                case "ITEM::FastForward":
                    _spawnManager.ChangeSpeed(2f);
                    // FastForward doubles scroll speed and sets drag 0.8 and jump impulse 4;
                    // Hourglass below halves it with drag 4.8 and impulse 7.
                    _dinos.standingDino.GetComponent<Rigidbody>().drag = 0.8f;
                    _currSpeed = 4f;
                    StartCoroutine(ResetItem());
                    break;
                case "ITEM::Hourglass":
                    _spawnManager.ChangeSpeed(0.5f);
                    _dinos.standingDino.GetComponent<Rigidbody>().drag = 4.8f;
                    _currSpeed = 7f;
                    StartCoroutine(ResetItem());
                    break;
                case "ITEM::ControlSwitch":
                    // Swaps the jump and slide keys until ResetItem restores the arrows.
                    _slideKey = KeyCode.UpArrow;
                    _jumpKey = KeyCode.DownArrow;
                    StartCoroutine(ResetItem());
                    break;
                case "ITEM::Coin":
                    _screens.status.GetComponent<Status>().AddBonus();
                    _spawnManager.SetItemActive(false);
                    break;
                case "ITEM::Heart":
                    // Lives are capped at _maxLives, so a Heart at full lives only clears the item
                    // flag.
                    if (_livesLeft < _maxLives)
                    {
                        _livesLeft += 1;
                    }
                    _spawnManager.SetItemActive(false);
                    break;
                case "ITEM::Damage":
                    _livesLeft -= 1;
                    _spawnManager.SetItemActive(false);
                    break;
                case "ITEM::Camera":
                    _camera.GetComponentInParent<Camera>().fieldOfView = 28f;
                    _camera.transform.rotation = Quaternion.Euler(5, 0, 0);
                    StartCoroutine(ResetItem());
                    break;
            }
        }
        // Checked after both obstacle and Damage hits. Zeroing _itemTimeLeft makes any running
        // ResetItem loop finish on its next tick; the score is written to the game-over screen and
        // only the dead dino is left visible.
        if (_livesLeft == 0)
        {
            _gameEnd = true;
            _itemTimeLeft = 0;
            _screens.status.SetActive(false);
            _screens.gameover.SetActive(true);
            _spawnManager.ResetScene();
            int score = _screens.status.GetComponent<Status>().GetScore();
            _screens.gameover.transform.Find("Score").GetComponent<TMPro.TextMeshProUGUI>().text = "Score: " + score.ToString();
            Transform[] dinos = _dinos.GetDinos();
            for (int i = 0; i < dinos.Length; i++)
            {
                ChangeDino(dinos[i], false);
            }
            ChangeDino(_dinos.deadDino);
        }
        else if (other.gameObject.tag == "Obstacle")
        {
            other.gameObject.GetComponent<MeshCollider>().enabled = false;
            other.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    public int GetLives()
    {
        return _livesLeft;
    }

    public bool IsGameEnd()
    {
        return _gameEnd;
    }

    /// <summary>
    /// Waits one frame at a time until the key is pressed, then sets _resetDino; both slide
    /// coroutines stop it when they finish.
    /// </summary>
    IEnumerator KeyListener(KeyCode key)
    {
        while (!Input.GetKeyDown(key))
        {
            yield return null;
        }
        _resetDino = true;
    }

    IEnumerator ChangeDinoSliding()
    {
        _resetDino = false;
        IEnumerator kl = KeyListener(_jumpKey);
        StartCoroutine(kl);
        // Pushes the dino down at twice _currSpeed and polls every 0.1 seconds until it is at or
        // below 0.55, the height Start places this object at.
        _dinos.standingDino.GetComponent<Rigidbody>().AddForce((Vector3.down * _currSpeed) * 2f, ForceMode.Impulse);
        while (_dinos.standingDino.position.y > 0.55)
        {
            if (_dinos.standingDino == null || _dinos.slidingDino == null)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        try
        {
            StopCoroutine(kl);
        }
        catch
        {
        }
        if (_dinos.standingDino == null || _dinos.slidingDino == null)
        {
            yield break;
        }
        // The swap is skipped if the jump key was pressed during the fall or ResetSliding has
        // already ended the slide.
        if (!_resetDino)
        {
            ChangeDino(_dinos.standingDino, false);
            ChangeDino(_dinos.slidingDino);
        }
    }

    IEnumerator ResetSliding()
    {
        _resetDino = false;
        IEnumerator kl = KeyListener(_jumpKey);
        StartCoroutine(kl);
        // Stops early when the jump key sets _resetDino; otherwise 20 ticks of 0.1 seconds.
        while (_slidingTimeLeft > 0 && !_resetDino)
        {
            _slidingTimeLeft -= 1;
            yield return new WaitForSeconds(0.1f);
        }
        try
        {
            StopCoroutine(kl);
        }
        catch
        {
        }
        _resetDino = true;
        if (_dinos.standingDino == null || _dinos.slidingDino == null)
        {
            yield break;
        }
        ChangeDino(_dinos.slidingDino, false);
        // The standing dino comes back only while a round is running and no rocket is active.
        ChangeDino(_dinos.standingDino, !_gameEnd && !_rocketActive);
    }

    IEnumerator ResetItem()
    {
        // _itemTimeLeft is shared with any other running ResetItem and with the game-over path,
        // which zeroes it.
        _itemTimeLeft = _itemTime;
        while (_itemTimeLeft > 0)
        {
            _itemTimeLeft -= 1;
            // With _itemTime 10, the last three ticks call ShowWarning with 2, 1 and 0.
            if (_itemTimeLeft < 3)
            {
                _screens.status.GetComponent<Status>().ShowWarning(_itemTimeLeft);
            }
            yield return new WaitForSeconds(_delay);
        }
        if (_dinos.standingDino == null || _dinos.slidingDino == null || _dinos.flyingDino == null)
        {
            yield break;
        }
        // Undoes every timed item at once whichever one was picked: field of view, camera
        // rotation, scroll speed factor 1, drag 0, jump impulse and arrow keys.
        _camera.GetComponentInParent<Camera>().fieldOfView = 37.74577f;
        _camera.transform.rotation = _initialRotation;
        _spawnManager.ChangeSpeed(1f);
        _dinos.standingDino.GetComponent<Rigidbody>().drag = 0f;
        _currSpeed = _speed;
        _jumpKey = KeyCode.UpArrow;
        _slideKey = KeyCode.DownArrow;
        ChangeDino(_dinos.flyingDino, false);
        // The standing dino is shown only if the round is running and the sliding dino is not
        // currently active.
        ChangeDino(_dinos.standingDino, !_gameEnd && !_dinos.slidingDino.gameObject.activeSelf);
        _rocketActive = false;
        _spawnManager.SetItemActive(false);
    }

    /// <summary>
    /// Defaults to showing the dino; pass false to hide it.
    /// </summary>
    private void ChangeDino(Transform dino, bool active = true)
    {
        dino.gameObject.SetActive(active);
    }

    [System.Serializable]
    class Dinos
    {
        [SerializeField] public Transform standingDino;
        [SerializeField] public Transform slidingDino;
        [SerializeField] public Transform flyingDino;
        [SerializeField] public Transform deadDino;

        public Transform[] GetDinos()
        {
            // Always standing, sliding, flying, dead, in that order.
            return new Transform[] { standingDino, slidingDino, flyingDino, deadDino };
        }
    }

    [System.Serializable]
    class Screens
    {
        [SerializeField] public GameObject start;
        [SerializeField] public GameObject gameover;
        [SerializeField] public GameObject status;
    }
}
