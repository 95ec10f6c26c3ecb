using UnityEngine;

using Controls = FrigateFramework.Controls;

public class MapCamera : MonoBehaviour
{
    private float scrollVelocity;

    private bool moving;

    private Vector3 target;
    public Vector3 Target
    {
        get => target;
        // Setting a target starts MoveUpdate's glide; z stays at the camera's own depth so only x
        // and y move.
        set
        {
            moving = true;
            target = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public float LerpTime = 5;

    public static MapCamera I;

    private Camera cameraComponent;

    public float ZoomFactor = 1f;
    public float ZoomDrag = 3f;
    public float MinSize = 1f;
    public float MaxSize = 10f;

    public float MouseMargin = 5f;

    public float MouseSpeed = 2f;

    public float MouseMoveVelocityDrag = 3f;
    
    private Vector3 mouseMoveVelocity = Vector3.zero;
    
    public float KeyboardZoomFactor = 0.2f;

    private Vector3 clickMovingOriginalMouse;
    private Vector3 clickMovingOriginal;
    private bool clickMoving;
    public bool UseClickMoving;
    public int ClickMoveButton = 1;

    void Start()
    {
        if (I == null)
        {
            I = this;
            cameraComponent = GetComponent<Camera>();
            SetCameraState(false);
        }
        else if (I != this)
        {
            // Only this duplicate component is removed, not its GameObject.
            Destroy(this);
        }
    }

    /// <summary>
    /// Does nothing until the singleton and its Camera exist.
    /// </summary>
    public static void SetCameraState(bool state)
    {
        if (I == null)
        {
            return;
        }

        if (I.cameraComponent == null)
        {
            return;
        }

        I.cameraComponent.enabled = state;
    }

    void Update()
    {
        if (CharacterBrain.PlayerBrain != null)
        {
            if (CharacterBrain.PlayerBrain.State != BrainState.Navigator)
            {
                SetCameraState(false);
            }
        }

        if (I.cameraComponent.enabled)
        {
            MoveUpdate();
            ScrollUpdate();
            MouseMoveUpdate();
            ClickMoveUpdate();

            ClampPosition();
        }
    }

    private void ClampPosition()
    {
        var min = new Vector3(-600f, -600f);
        var max = new Vector3(600f, 600f);

        transform.position = new Vector3(Mathf.Clamp(transform.position.x, min.x, max.x),
            Mathf.Clamp(transform.position.y, min.y, max.y), transform.position.z);
    }

    private void MouseMoveUpdate()
    {
        // Edge and key panning pause while a drag is in progress.
        if (clickMoving)
        {
            return;
        }
        
        var mousePosition = Input.mousePosition;
        var velocity = Vector3.zero;
        if (mousePosition.x < MouseMargin || Controls.CheckKey("Left"))
        {
            velocity += Vector3.left * MouseSpeed;
        }
        
        if (mousePosition.x > Screen.width - MouseMargin || Controls.CheckKey("Right"))
        {
            velocity += Vector3.right * MouseSpeed;
        }
        
        if (mousePosition.y > Screen.height - MouseMargin || Controls.CheckKey("Up"))
        {
            velocity += Vector3.up * MouseSpeed;
        }
        
        if (mousePosition.y < MouseMargin || Controls.CheckKey("Down"))
        {
            velocity += Vector3.down * MouseSpeed;
        }

        // With no input the old velocity is kept and decayed below, giving a glide; with drag 3
        // and a 0.02 s frame, each frame keeps about 94% of it.
        if (velocity.sqrMagnitude > 0.005f)
        {
            mouseMoveVelocity = velocity;
        }

        transform.position += mouseMoveVelocity * Time.deltaTime;
        mouseMoveVelocity = Vector3.Lerp(mouseMoveVelocity, Vector3.zero, MouseMoveVelocityDrag * Time.deltaTime);
    }

    private void ScrollUpdate()
    {
        var scrollDelta = Input.GetAxis("Mouse ScrollWheel") * ZoomFactor;

        // Zoom keys replace the wheel value; if both keys are held, ZoomOut wins because it is
        // checked last.
        if (Controls.CheckKey("ZoomIn"))
        {
            scrollDelta = KeyboardZoomFactor;
        }

        if (Controls.CheckKey("ZoomOut"))
        {
            scrollDelta = -KeyboardZoomFactor;
        }

        if (Mathf.Abs(scrollDelta) > 0.005f)
        {
            scrollVelocity = scrollDelta;
        }

        // A positive delta lowers the orthographic size, zooming in; the result stays between
        // MinSize and MaxSize.
        cameraComponent.orthographicSize -= scrollVelocity * Time.deltaTime;
        cameraComponent.orthographicSize = Mathf.Clamp(cameraComponent.orthographicSize, MinSize, MaxSize);
        
        scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, ZoomDrag * Time.deltaTime);
    }
    
    private void MoveUpdate()
    {
        // Simple LERP movement from/to

        if (moving)
        {
            // Moves a fixed fraction of the remaining distance each frame, so it slows down near
            // the target.
            transform.position = Vector3.Lerp(transform.position, target, LerpTime * Time.deltaTime);

            // Stops once within 0.5 units, since the lerp alone never quite arrives.
            if (Vector3.Distance(transform.position, target) < 0.5f) // reached goal
            {
                moving = false;
            }
        }
    }

    private void ClickMoveUpdate()
    {
        if (!UseClickMoving)
        {
            return;
        }
        
        if (!clickMoving)
        {
            if (Input.GetMouseButtonDown(ClickMoveButton))
            {
                clickMoving = true;
                clickMovingOriginal = transform.position;
                // Remembers the camera position and the world point under the cursor when the drag
                // button goes down.
                clickMovingOriginalMouse = NewCameraPosFromMouse();
            }
        }
        else
        {
            // The camera goes back to its starting position before sampling, because the world
            // point under the cursor depends on where the camera is.
            transform.position = clickMovingOriginal;
            var position = clickMovingOriginalMouse - NewCameraPosFromMouse();
            
            // Offsetting by start point minus current point keeps the grabbed world point under
            // the cursor: if the cursor's world point moves 5 units right, the camera moves 5
            // units left.
            transform.position = clickMovingOriginal + position;
            if (Input.GetMouseButtonUp(ClickMoveButton))
            {
                clickMoving = false;
            }
        }
    }
    
    private Vector3 NewCameraPosFromMouse()
    {
        if (cameraComponent == null)
        {
            return Vector3.zero;
        }
        
        var mousePos = Input.mousePosition;
        var ray = cameraComponent.ScreenPointToRay(mousePos);
        // do math to move plane
        
        var t = -transform.position.z/ray.direction.z;
        var pos = ray.GetPoint(t);
        return new Vector3(pos.x, pos.y, transform.position.z);
    }
}
