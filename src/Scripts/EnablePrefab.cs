/*
 * At scene start, this sets prefab active per Condition and this object per Selfdisable. When a
 * previous load was recorded it first waits for GameDataManager data; otherwise it flags that
 * login is needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnablePrefab : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] private bool Selfdisable;
    [SerializeField] private bool Condition;
    public void Enableprefab()
    {
        prefab.SetActive(Condition);
        gameObject.SetActive(Selfdisable);
    }

    public void EnableLoginCanvas()
    {
        Enableprefab();
        New_CanvasManager.instance.NeedToLogin = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void Init()
    {
        StartCoroutine(Loading());
    }

    private IEnumerator Loading()
    {
        if(PlayerPrefs.GetInt("Loaded", 0) == 1)
        {
            yield return new WaitForSeconds(1);
            yield return new WaitUntil(() => GameDataManager.instance.Loaded);
            Enableprefab();
        }
        else
        {
            EnableLoginCanvas();
        }
        // Deactivating this object stops its coroutines, so this second call runs only when
        // Selfdisable keeps it active.
        yield return new WaitForSeconds(3);
        Enableprefab();
    }
}
