/*
 * Runs a falling oil stream from the top of the screen to the bottom: the emitter drips, then
 * pours, then drips out, while a box collider slides down with the stream and then past the
 * bottom. StartFlow begins the sequence, and Invoke and LeanTween callbacks chain StartOilFlow,
 * OnOilFlowAppered, EndOilFlow and OnOilFlowDisappered, the last clearing flowRunning. Start must
 * have measured _colliderHeight before StartFlow is called.
 */
using UnityEngine;

public class OilSpawner : MonoBehaviour
{
    private OilEmitter _flowParticleEmitter;

    private Transform _colliderTransform;
    private float _colliderHeight;

    private bool flowRunning = false;
    private Vector3 _topScreenPosition;
    private Vector3 _bottomScreenPosition;

    private AudioSource _audioSource;

    public float dropSpeed = 50;
    public float flowSpeed = 55;
    public float dropBeginRate = 5;
    public float dropEndRate = 5;
    public float flowRate = 200;
    public float dropBeginDuration = 1.5f;
    public float flowStayDuration = 0.55f;
    public float dropEndDuration = 0.2f;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();

        _flowParticleEmitter = transform.Find("OilEmitter").GetComponent<OilEmitter>();
        _colliderTransform = transform.Find("Collider");
        _colliderTransform.gameObject.SetActive(false);
    }

    private void Start()
    {
        Camera mainCamera = Camera.main;
        Vector3 topScreenPoint = mainCamera.WorldToScreenPoint(transform.position);
        // Keeps the spawner's screen x and depth but moves the point to the top edge of the
        // screen.
        topScreenPoint.y = Screen.height;
        Ray topRay = Camera.main.ScreenPointToRay(topScreenPoint);

        // Normal (0,0,1) with distance 0.5 gives the plane z = -0.5, where both edge rays are cut.
        Plane plane = new Plane(Vector3.forward, 0.5f);

        float distanceToPlane;
        plane.Raycast(topRay, out distanceToPlane);

        _topScreenPosition = topRay.GetPoint(distanceToPlane);

        Vector3 bottomScreenPoint = topScreenPoint;
        bottomScreenPoint.y = 0;
        Ray bottomRay = Camera.main.ScreenPointToRay(bottomScreenPoint);
        plane.Raycast(bottomRay, out distanceToPlane);
        _bottomScreenPosition = bottomRay.GetPoint(distanceToPlane);

        transform.position = _topScreenPosition;
        var colliderRect = _colliderTransform.GetComponent<BoxCollider>();
        // The world distance between the top and bottom edge points; for example, 5 and -5 on y
        // give a height of 10, size y 10 and center 5, so the box extends upward from its pivot.
        _colliderHeight = Vector3.Distance(_topScreenPosition, _bottomScreenPosition);
        colliderRect.size = new Vector3(colliderRect.size.x, _colliderHeight, 1);
        colliderRect.center = new Vector3(0, _colliderHeight / 2, 0);
    }

    public bool StartFlow()
    {
        // Returns false so callers can tell that a request made during a running flow was ignored.
        if (flowRunning)
        {
            return false;
        }

        CancelTweens();

        flowRunning = true;

        // The extra 2 lets particles travel a little past the bottom edge.
        _flowParticleEmitter.maxDistance = _colliderHeight + 2;
        _flowParticleEmitter.rate = dropBeginRate;
        _flowParticleEmitter.speed = dropSpeed;
        _flowParticleEmitter.Play();

        Invoke("StartOilFlow", dropBeginDuration);

        return true;
    }

    private void CancelTweens()
    {
        LeanTween.cancel(gameObject);
        LeanTween.cancel(_colliderTransform.gameObject);
        DisableCollider();
    }

    private void StartOilFlow()
    {
        _audioSource.Play();
        _colliderTransform.localPosition = new Vector3(0, 0, 1);
        _colliderTransform.gameObject.SetActive(true);
        _flowParticleEmitter.Stop();
        _flowParticleEmitter.rate = flowRate;
        _flowParticleEmitter.speed = flowSpeed;
        _flowParticleEmitter.Play();

        // Moves at flowSpeed units per second, so a height of 10 takes 10/55, about 0.18 s, and
        // the box's lower end leads the stream down.
        LeanTween.moveLocal(_colliderTransform.gameObject, Vector3.down * _colliderHeight, _colliderHeight / flowSpeed)
            .onComplete = OnOilFlowAppered;
    }

    private void OnOilFlowAppered()
    {
        LeanTween.delayedCall(gameObject, flowStayDuration, EndOilFlow);
    }

    private void EndOilFlow()
    {
        _flowParticleEmitter.rate = dropEndRate;
        _flowParticleEmitter.speed = dropSpeed;

        LeanTween.delayedCall(gameObject, dropEndDuration, () => { _flowParticleEmitter.Stop(); });

        // Ending at twice the height carries the whole box below the bottom edge, like the
        // stream's trailing end.
        LeanTween.moveLocal(_colliderTransform.gameObject, Vector3.down * _colliderHeight * 2,
                _colliderHeight / flowSpeed)
            .onComplete = OnOilFlowDisappered;
    }

    private void OnOilFlowDisappered()
    {
        flowRunning = false;
        DisableCollider();
    }

    private void DisableCollider()
    {
        _colliderTransform.localPosition = Vector3.zero;
        _colliderTransform.gameObject.SetActive(false);
    }
}
