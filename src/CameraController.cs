/*
 * Scrolls the camera vertically by dragging, with inertia that decays after release, and passes
 * taps on scene objects to their TouchTrigger. Start sets the z distance so the tower's width
 * fills the screen width. Each Update feeds mouse press, release and drag into the drag state,
 * then move applies the accumulated movement to y within limits that depend on the character.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;

public class CameraController : MonoBehaviour {

    public float Speed = .003f;
    public float Damping = 4f;

    public float towerWidth = 21.05f;
    public float towerFrontZ = 21.18f;

    private static readonly int UI_LAYER = 12;

    private MoveCamera _moveCamera;
    private float lastPos;
    private bool dragging = false;
    private float accumulatedMovement = 0;
    private bool moved = false;

    private Camera guiCamera;

    private bool uiActive = false;

    void Awake() {
        _moveCamera = gameObject.GetComponent<MoveCamera>();
    }

    void Start() {
        // set front of camera to face out in desired edge
        float x = towerWidth / Screen.width * Screen.height;
        // Unity's fieldOfView is vertical, so the width is first turned into the matching visible
        // height and then into a distance: a 1080x1920 portrait screen needs height 37.4, and at
        // 60 degrees that is 37.4 / (2 * 0.577) ≈ 32.4.
        x = x / (2 * Mathf.Tan(.5f * Camera.main.fieldOfView * Mathf.Deg2Rad));

        Vector3 newPos = Camera.main.transform.position;
        newPos.z = towerFrontZ + x;
        transform.position = newPos;
    }

	void Update () {
        
        if (Input.GetMouseButtonDown(0) && !TutorialManager.inTutorial)
        {
            OnMouseDown();
        }

        if (Input.GetMouseButtonUp(0))
        {
            OnMouseUp();
        }

        if (dragging)
        {
            OnMouseDrag();
        }

        move();
	}

    private void OnMouseUp() {
        dragging = false;
        // A release counts as a tap only if the drag produced no movement and the press did not
        // start on UI.
        if (accumulatedMovement == 0 && !moved && !uiActive) {
            touchTrigger();
        }
        moved = false;
    }

    private void touchTrigger() {
        var mousePosition = UnityEngine.Input.mousePosition;
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(mousePosition.x, mousePosition.y, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit) && hit.transform.gameObject.GetComponent<TouchTrigger>() != null) {
            hit.transform.gameObject.GetComponent<TouchTrigger>().OnTouch();
        }
    }

    private bool isUIhit() {
        //Gets the current GUI camera
        guiCamera = NGUITools.FindCameraForLayer(UI_LAYER);
        var mousePosition = UnityEngine.Input.mousePosition;
        //Performs raycast to detect if the mouse is over a UI layer element
        Ray ray = guiCamera.ScreenPointToRay(new Vector3(mousePosition.x, mousePosition.y, 0));
        RaycastHit hit;
        // The nearest hit on any layer decides; the mouse counts as over UI only if that hit is on
        // layer 12.
        if (Physics.Raycast(ray, out hit)) {
            return hit.transform.gameObject.layer == UI_LAYER;
        }
        return false;
    }

    private void OnMouseDown() {
        if (!isUIhit()) {
            this.dragging = true;
            this.lastPos = UnityEngine.Input.mousePosition.y;
            this.uiActive = false;
        }
        else {
            this.uiActive = true;
        }
    }

    private void OnMouseDrag()
    {
        var currPos = UnityEngine.Input.mousePosition.y;
        var diff = currPos - lastPos;
        // Movement is the fraction of screen height moved this frame; because it is subtracted,
        // dragging up lowers the camera.
        var percY = diff / Screen.height;
        accumulatedMovement -= percY * Speed;
        // A near-still frame during the drag clears the momentum, so holding still before release
        // stops the glide.
        if (Mathf.Abs(diff) < .005) {
            accumulatedMovement = 0;
        } else {
            moved = true;
        }
        lastPos = currPos;
    }

    private void move() {
        // Skipped while MoveCamera reports it is moving, which leaves accumulatedMovement
        // untouched until it stops.
        if (Mathf.Abs(accumulatedMovement) > 0f &&
            !_moveCamera.moving) {
            // Exponential decay: with Damping 4 at 60 fps each frame keeps about 93%, and below
            // 0.01 the value is zeroed so the glide ends.
            accumulatedMovement = Mathf.Lerp(accumulatedMovement, 0f, Time.deltaTime * Damping);
            if (Mathf.Abs(accumulatedMovement) < .01) {
                accumulatedMovement = 0f;
            }
            float yCoord;
            if (ManagerBase<UserManager>.Instance().GetCharacter() == UserManager.KNIGHT) {
                yCoord = Mathf.Max(7f, Mathf.Min(53f, transform.position.y + accumulatedMovement));
            } else {
                yCoord = Mathf.Max(9f, Mathf.Min(32f, transform.position.y + accumulatedMovement));
            }
            transform.position = new Vector3(transform.position.x, yCoord, transform.position.z);
        }
    }
}
