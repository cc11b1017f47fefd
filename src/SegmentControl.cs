/*
 * Scrolls one ground, obstacle or background piece left and down each physics step while the round
 * runs, and destroys it once it reaches _destroyZone. SpawnManager sets its speeds through
 * SetSpeed.
 */
using UnityEngine;

public class SegmentControl : MonoBehaviour
{
    [SerializeField] private float _leftSpeed = 2.9f;
    private float _currLeftSpeed = 2.9f;
    [SerializeField] private float _downSpeed;
    private float _currDownSpeed;
    [SerializeField] private float _height = 0.5f;
    [SerializeField] private float _depth;
    [SerializeField] private float _destroyZone = -11.6f;


    private PlayerControl _control;

    void Awake()
    {
        transform.position = new Vector3(transform.position.x, _height, _depth);
        _currDownSpeed = _downSpeed;
        _currLeftSpeed = _leftSpeed;
        _control = GameObject.FindGameObjectWithTag("PlayerControl").GetComponent<PlayerControl>();
    }

    private void FixedUpdate()
    {
        if (!_control.IsGameEnd()) {
            transform.Translate(Vector3.down * _currDownSpeed * Time.deltaTime);
            transform.Translate(Vector3.left * _currLeftSpeed * Time.deltaTime);
            // The check runs one step ahead: with speed 2.9 and a 0.02-second step, the piece goes
            // once x is at or below -11.542.
            if (transform.position.x <= (_destroyZone + (_currLeftSpeed * Time.deltaTime)))
            {
                Destroy(gameObject);
            }
        }
    }

    public float SetSpeed(float factor)
    {
        // The factor scales the base speeds, not the current ones, so factors do not compound; 1
        // restores the base speed.
        _currLeftSpeed = _leftSpeed * factor;
        _currDownSpeed = _downSpeed * factor;
        return _currLeftSpeed;
    }
}
