/*
 * Keeps the scrolling world filled. Start lays three ground pieces with copies of _obstacles[0]
 * and one piece per background layer. Update adds a ground piece with a randomly drawn obstacle
 * whenever fewer than five remain, and tops each background layer up to three pieces. Obstacles
 * and items are drawn from percent weights; an Empty-tagged obstacle slot may also carry an item,
 * one at a time and never while PlayerControl has flagged an item effect as active. ChangeSpeed
 * passes a speed factor to every live segment and the status bar, and new pieces are given the
 * stored factor.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    [SerializeField] private GameObject _groundPrefab;
    [SerializeField] private GameObject[] _bgPrefab;
    [SerializeField] private GameObject[] _obstacles;
    /// <summary>
    /// Percent weight for each entry of _obstacles, same order; _itemsProbDist works the same way
    /// for _items.
    /// </summary>
    [SerializeField] private int[] _obsProbDist;
    [SerializeField] private GameObject[] _items;
    [SerializeField] private int[] _itemsProbDist;
    [SerializeField] private Transform _groundContainer;
    [SerializeField] private Transform _obstacleContainer;
    [SerializeField] private Transform[] _bgContainer;
    [SerializeField] private Status _statusBar;

    private float _currSpeedFactor = 1f;
    private GameObject _item;
    private bool _itemActive = false;
    private System.Random _random = new System.Random();

    private GameObject GetRandomObstacle()
    {
        // Returns the first entry whose running weight total exceeds the draw. With weights {50,
        // 30, 20} a draw of 65 passes 50 and stops at 80, picking index 1. It returns null if the
        // draw reaches past the summed weights.
        int randVal = _random.Next(0, 100);
        int cumulativeProb = 0;

        for (int i = 0; i < _obstacles.Length; i++)
        {
            cumulativeProb += _obsProbDist[i];
            if (randVal < cumulativeProb)
            {
                return _obstacles[i];
            }
        }
        return null;
    }
    private GameObject GetRandomItem()
    {
        int randVal = _random.Next(0, 100);
        int cumulativeProb = 0;

        for (int i = 0; i < _items.Length; i++)
        {
            cumulativeProb += _itemsProbDist[i];
            if (randVal < cumulativeProb)
            {
                return _items[i];
            }
        }
        return null;
    }

    // Start is called before the first frame update
    void Start()
    {
        // These starting pieces get no SetSpeed call, so they move at their own base speeds.
        Instantiate(_groundPrefab, new Vector3(-5.8f, 0, 0), Quaternion.identity, _groundContainer);
        Instantiate(_obstacles[0], new Vector3(-5.8f, 0f, 0f), Quaternion.identity, _obstacleContainer);
        Instantiate(_groundPrefab, new Vector3(0, 0, 0), Quaternion.identity, _groundContainer);
        Instantiate(_obstacles[0], new Vector3(0, 0f, 0f), Quaternion.identity, _obstacleContainer);
        Instantiate(_groundPrefab, new Vector3(5.8f, 0, 0), Quaternion.identity, _groundContainer);
        Instantiate(_obstacles[0], new Vector3(5.8f, 0f, 0f), Quaternion.identity, _obstacleContainer);
        for (int i = 0; i < _bgContainer.Length; i++)
        {
            GameObject background = Instantiate(_bgPrefab[i], new Vector3(-5f, 0.4f, 1f), Quaternion.identity, _bgContainer[i]);
            background.GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
        }
        _itemActive = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_groundContainer.childCount < 5)
        {
            // Each new ground piece goes 5.72 to the right of the most recently added one.
            var ground = Instantiate(_groundPrefab, new Vector3(_groundContainer.GetChild(_groundContainer.childCount - 1).position.x + 5.72f, 0, 0), Quaternion.identity, _groundContainer);
            ground.GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
            GameObject obstaclePrefab = GetRandomObstacle();
            if (obstaclePrefab.tag != "Empty")
            {
                // The obstacle takes the x of the ground piece just added, which is now the last
                // child.
                var obstacle = Instantiate(obstaclePrefab, new Vector3(_groundContainer.GetChild(_groundContainer.childCount - 1).position.x, 0.5f, 0f), Quaternion.identity, _obstacleContainer);
                obstacle.GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
                if (obstaclePrefab.name == "asteroid")
                {
                    // For an asteroid, the obstacle before it (second-to-last child) is replaced
                    // by a copy of _obstacles[0] at the same position.
                    Transform last = _obstacleContainer.GetChild(_obstacleContainer.childCount - 2);
                    Vector3 lastPos = last.position;
                    Destroy(last.gameObject);
                    var empty = Instantiate(_obstacles[0], lastPos, Quaternion.identity, _obstacleContainer);
                    empty.GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
                }
            }
            else
            {
                // An Empty-tagged obstacle is still placed, so each ground piece keeps one
                // obstacle slot.
                var obstacle = Instantiate(obstaclePrefab, new Vector3(_groundContainer.GetChild(_groundContainer.childCount - 1).position.x, 0.5f, 0f), Quaternion.identity, _obstacleContainer);
                obstacle.GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
                GameObject itemPrefab = GetRandomItem();
                if (itemPrefab != null && _item == null && !_itemActive)
                {
                    // The item is parented to this object rather than a container, so
                    // ChangeSpeed's loops do not reach it and ResetScene destroys it separately.
                    _item = Instantiate(itemPrefab, new Vector3(_groundContainer.GetChild(_groundContainer.childCount - 1).position.x, 0.5f, 0f), Quaternion.identity, transform);
                }
            }
        }
        for (int i = 0; i < _bgContainer.Length; i++)
        {
            if (_bgContainer[i].childCount < 3)
            {
                // Each new background piece goes one mesh width minus 0.1 past the last, so
                // neighbouring pieces overlap by 0.1.
                Instantiate(_bgPrefab[i], new Vector3(_bgContainer[i].GetChild(_bgContainer[i].childCount - 1).position.x + (_bgPrefab[i].GetComponent<MeshRenderer>().bounds.size.x - 0.1f), 0.4f, 1f), Quaternion.identity, _bgContainer[i]).GetComponent<SegmentControl>().SetSpeed(_currSpeedFactor);
            }
        }
    }

    public void ResetScene()
    {
        // Obstacles are hidden rather than destroyed: the first child of each loses its collider
        // and renderer.
        for (int i = 0; i < _obstacleContainer.childCount; i++)
        {
            _obstacleContainer.GetChild(i).GetChild(0).gameObject.GetComponent<MeshCollider>().enabled = false;
            _obstacleContainer.GetChild(i).GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
        if (_item != null)
        {
            Destroy(_item);
        }
    }

    public void ChangeSpeed(float factor)
    {
        // Stored so pieces spawned later get the same factor.
        _currSpeedFactor = factor;
        for (int i = 0; i < _groundContainer.childCount; i++)
        {
            _groundContainer.GetChild(i).GetComponent<SegmentControl>().SetSpeed(factor);
        }
        for (int i = 0; i < _obstacleContainer.childCount; i++)
        {
            _obstacleContainer.GetChild(i).GetComponent<SegmentControl>().SetSpeed(factor);
        }
        foreach (Transform container in _bgContainer)
        {
            for (int i = 0; i < container.childCount; i++)
            {
                container.GetChild(i).GetComponent<SegmentControl>().SetSpeed(factor);
            }
        }
        _statusBar.SetSpeed(factor);
    }


    public void SetItemActive(bool newVal)
    {
        // Set true by PlayerControl on any pickup and false once the item's effect ends.
        _itemActive = newVal;
    }
}
