using UnityEngine;

public class GateTimer : MonoBehaviour
{
    [SerializeField]
    private Player player;

    [SerializeField] private float countdown;
    private float time;
    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        // Clamped at zero so the bar scale never goes negative.
        time = Mathf.Max(time - Time.deltaTime, 0);
        float ratio = time / countdown;
        GetComponent<RectTransform>().localScale = new Vector3(ratio, 1, 1);
        // Restart is called on every frame while time stays at zero, until Reset refills it.
        if (time == 0)
        {
            player.Restart();
        }
    }

    public void Reset()
    {
        time = countdown;
    }
}
