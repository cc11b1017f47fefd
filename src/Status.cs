/*
 * Drives the in-round HUD: the score grows each frame at 0.5 points per second times the speed
 * factor, the red hearts follow PlayerControl.GetLives, and coroutines hide the bonus label and
 * blink the item warning. PlayerControl calls ResetScore, AddBonus, ShowWarning and GetScore;
 * SpawnManager calls SetSpeed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Status : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _score;
    [SerializeField] private TextMeshProUGUI _bonus;
    [SerializeField] private RawImage _warning;
    [SerializeField] private RawImage[] _redHearts;
    [SerializeField] private RawImage[] _greyHearts;

    private int _maxLives = 3;
    private int _currLives = 3;
    private int _updatedLives = 3;

    private int _bonusTime = 2;
    private int _bonusTimeLeft = 2;

    private float _delay = 1f;

    private float _currScore = 0;

    private float _speedFactor = 1f;
    private float _currSpeedFactor = 1f;

    private PlayerControl _control;

    // Start is called before the first frame update
    void Start()
    {
        _control = GameObject.FindGameObjectWithTag("PlayerControl").GetComponent<PlayerControl>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs while the round is live, and for one more frame after it ends so that zero lives
        // reach the hearts.
        if (!_control.IsGameEnd() || _currLives != 0)
        {
            // At speed factor 2 the score gains one point per second.
            _currScore += 0.5f * _currSpeedFactor * Time.deltaTime;
            _score.text = Mathf.Floor(_currScore).ToString();
            _updatedLives = _control.GetLives();
        }

        if (_updatedLives != _currLives)
        {
            _currLives = _updatedLives;
            for (int i = 0; i < _maxLives; i++)
            {
                // Hearts below the life count are shown and the rest hidden: with 2 lives, hearts
                // 0 and 1 show and heart 2 is hidden.
                if (i < _currLives)
                {
                    _redHearts[i].gameObject.SetActive(true);
                }
                else
                {
                    _redHearts[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public int GetScore()
    {
        return Mathf.FloorToInt(_currScore);
    }

    public int ResetScore()
    {
        int oldScore = Mathf.FloorToInt(_currScore);
        _currScore = 0;
        _score.text = _currScore.ToString();
        return oldScore;
    }

    public void SetSpeed(float factor)
    {
        _currSpeedFactor = _speedFactor * factor;
    }

    public void AddBonus()
    {
        _bonus.gameObject.SetActive(true);
        // A coin adds 100 to the score.
        _currScore += 100f;
        StartCoroutine(ResetBonus());
    }

    public void ShowWarning(int warningTime)
    {
        _warning.gameObject.SetActive(true);
        StartCoroutine(ResetWarning(warningTime));
    }

    IEnumerator ResetBonus()
    {
        // A second coin restarts the shared countdown, so the label stays on two seconds after the
        // latest coin.
        _bonusTimeLeft = _bonusTime;
        while (_bonusTimeLeft > 0)
        {
            _bonusTimeLeft -= 1;
            yield return new WaitForSeconds(_delay);
        }
        _bonus.gameObject.SetActive(false);
    }

    IEnumerator ResetWarning(int warningTimeLeft)
    {
        // Blinks on a half-delay rhythm: a warningTime of 2 gives 5 steps, off, on, off, on, off.
        warningTimeLeft = (warningTimeLeft * 2) + 1;
        while (warningTimeLeft > 0)
        {
            if (warningTimeLeft % 2 == 0)
            {
                _warning.gameObject.SetActive(true);
            }
            else
            {
                _warning.gameObject.SetActive(false);
            }
            warningTimeLeft -= 1;
            yield return new WaitForSeconds(_delay / 2);
        }
        _warning.gameObject.SetActive(false);
    }
}
