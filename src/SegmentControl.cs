using UnityEngine;

public class SegmentControl : MonoBehaviour
{
    [SerializeField] private float _leftSpeed = 2.9f;
    private float _curr_leftSpeed = 2.9f;
    [SerializeField] private float _downSpeed;
    private float _curr_downSpeed;
    [SerializeField] private float _height = 0.5f;
    [SerializeField] private float _depth;
    [SerializeField] private float _destroyZone = -11.6f;


    private PlayerControl _control;

    void Awake()
    {
        transform.position = new Vector3(transform.position.x, _height, _depth);
        _curr_downSpeed = _downSpeed;
        _curr_leftSpeed = _leftSpeed;
        _control = GameObject.FindGameObjectWithTag("PlayerControl").GetComponent<PlayerControl>();
    }

    private void FixedUpdate()
    {
        if (!_control.IsGameEnd()) {
            transform.Translate(Vector3.down * _curr_downSpeed * Time.deltaTime);
            transform.Translate(Vector3.left * _curr_leftSpeed * Time.deltaTime);
            if (transform.position.x <= (_destroyZone + (_curr_leftSpeed * Time.deltaTime)))
            {
                Destroy(gameObject);
            }
        }
    }

    public float SetSpeed(float factor)
    {
        _curr_leftSpeed = _leftSpeed * factor;
        _curr_downSpeed = _downSpeed * factor;
        return _curr_leftSpeed;
    }
}
