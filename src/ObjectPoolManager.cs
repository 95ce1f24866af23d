/*
 * Reuses instances per prefab. SpawnObject returns an inactive pooled copy of the prefab, or
 * instantiates a new one when none is free. RemoveObject deactivates an object after a delay so a
 * later spawn can take it back. Pools are keyed by prefab reference and are only ever added to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
    public static ObjectPoolManager Instance;

    private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public GameObject SpawnObject(GameObject _prefab)
    {
        if (!pools.TryGetValue(_prefab, out List<GameObject> pool))
        {
            pool = new List<GameObject>();
            pools.Add(_prefab, pool);
        }

        // Drops entries destroyed elsewhere; reading activeSelf on a destroyed object would throw.
        pool.RemoveAll(obj => obj == null);

        foreach (GameObject obj in pool)
        {
            // A reused object is not reset here and keeps its last position and component state.
            if (!obj.activeSelf)
            {
                obj.SetActive(true);
                return obj;
            }
        }

        GameObject newObj = Instantiate(_prefab);
        newObj.SetActive(true);
        pool.Add(newObj);
        return newObj;
    }

    public void RemoveObject(GameObject _obj, float _delay)
    {
        StartCoroutine(DeactivateAfter(_obj, _delay));
    }

    private IEnumerator DeactivateAfter(GameObject _obj, float _delay)
    {
        yield return new WaitForSeconds(_delay);

        // The object may have been destroyed during the wait.
        if (_obj != null)
            _obj.SetActive(false);
    }
}
