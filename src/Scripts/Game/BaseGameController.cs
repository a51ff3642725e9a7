/*
 * Runs the shared per-turn logic of a bowling game: touch or mouse drags slide the ball sideways
 * on the floor, pull it back and throw it, and touch or gyro input adds spin. It also builds pin
 * layouts and swaps the lane material. Derived controllers drive the state machine m_Fsm and
 * override the empty virtual hooks, which GameManager forwards collision and camera events to.
 * InitInput must run before UpdateInput or UpdateInputX so the drag origin and pull progress start
 * fresh, and InitSpin must run before UpdateSpin for the same reason.
 */
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BaseGameController : MonoBehaviour
{
    public enum State
    {
        Entry,
        Loading,
        GameStart,
        Matching,
        MatchingEnd,
        ChangeBot,
        UserInput,
        OpponetTurnWaiting,
        SpawnPin,
        Rolling,
        CalcScore,
        TurnStart,
        FrameStart,
        RollFinish,
        TurnFinish,
        GameFinish,
        GameFinishByMe,
        UserInputMoveX,
    }

    [SerializeField]
    protected Transform m_PinStart;
    [SerializeField]
    protected CameraController m_CameraController;
    
    protected BallController m_BallController;
    protected StateMachine<State> m_Fsm;

    protected List<PinController> m_Pins = new List<PinController>();
    protected BowlingScore m_MeScore = new BowlingScore();

    /// <summary>
    /// Drag origin in centred screen ratios (see GetNormalizedMousePosition); m_DragStartReal keeps
    /// the same origin in pixels for the world-space throw direction.
    /// </summary>
    private Vector2 m_DragStart = Vector3.zero;
    private Vector2 m_SpinDragStart = Vector3.zero;
    private Vector3 m_DragStartReal = Vector3.zero;
    /// <summary>
    /// Pull-back progress from 0 to 1 that sets how far the ball is raised and moved back before a
    /// throw.
    /// </summary>
    private float m_BallLerp = 0;
    private bool m_IsDown = false;
    /// <summary>
    /// Base height the pull-back offset is added to; InitInput replaces it.
    /// </summary>
    private float m_BallHeight = 0.1f;
    /// <summary>
    /// Holds the lane material captured by SaveDefaultLane; stays null until that runs, which makes
    /// ChangeDefaultLane a no-op.
    /// </summary>
    private Material m_LaneDefaultMat = null;

    /// <summary>
    /// Empty hook; GameManager.Init calls it on every registered controller once.
    /// </summary>
    public virtual void InitGame()
    {

    }

    public virtual void StartGame(int id)
    {

    }

    public virtual void HitGutter()
    {
    }

    public virtual void HitFirstPin()
    {
    }

    public virtual void HitPin(PinController pinController)
    {

    }

    public virtual void StopCamera()
    {

    }

    public virtual void HitEnd()
    {
    }

    public virtual void DestroyGame()
    {

    }

    /// <summary>
    /// Maps a pixel position to ratios centred on the screen, each axis from -0.5 to 0.5; e.g. x
    /// 540 on a 1080-wide screen gives 0. The z of 0 is dropped when the Vector3 converts to the
    /// Vector2 return type.
    /// </summary>
    private Vector2 GetNormalizedMousePosition(Vector3 mousePosition)
    {
        float ratioX = mousePosition.x / Screen.width;
        float ratioY = mousePosition.y / Screen.height;

        var normalizedMousePosition = new Vector3(ratioX - 0.5f, ratioY - 0.5f, 0);

        return normalizedMousePosition;
    }

    /// <summary>
    /// Reports whether a turn is in progress: only the states from UserInput through TurnFinish in
    /// this list count, so entry, loading, matching, bot change, UserInputMoveX and the finish
    /// states return false, as does a missing state machine.
    /// </summary>
    public bool IsPlaying()
    {
        if (m_Fsm != null)
        {
            if (m_Fsm.State == State.UserInput || m_Fsm.State == State.OpponetTurnWaiting ||
                m_Fsm.State == State.SpawnPin || m_Fsm.State == State.Rolling ||
                m_Fsm.State == State.CalcScore || m_Fsm.State == State.TurnStart ||
                m_Fsm.State == State.FrameStart || m_Fsm.State == State.RollFinish ||
                m_Fsm.State == State.TurnFinish)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the pull progress and press flag and takes the current pointer as the drag origin, so
    /// the first frame measures no drag.
    /// </summary>
    protected void InitInput(float ballHeight)
    {
        m_BallLerp = 0;
        m_BallHeight = ballHeight;
        m_IsDown = false;

        m_DragStart = GetNormalizedMousePosition(Input.mousePosition);
        m_DragStartReal = Input.mousePosition;
    }

    /// <summary>
    /// Side-to-side positioning only: while the button is held, the ball follows the pointer's hit
    /// point on the StageFloor layer, and no pull or throw is processed.
    /// </summary>
    protected void UpdateInputX()
    {
        // Prevent click event behind UI..
        if (EventSystem.current.IsPointerOverGameObject() == false)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_DragStart = GetNormalizedMousePosition(Input.mousePosition);
                m_DragStartReal = Input.mousePosition;
                m_IsDown = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_IsDown = false;
            }

            if (m_IsDown == true)
            {
                // 공 x 움직이기.
                // 마우스로  바로 위치 바꾸기..
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit[] hits = Physics.RaycastAll(ray, 1000.0f, 1 << LayerMask.NameToLayer("StageFloor"));

                if (hits.Length > 0)
                {
                    // 뷰 좌표로 변경하고 조건에 만족해야 공을 x축 이동한다.
                    // 그렇지 않으면 ray에 맞은 포인트로 이동시켜도 viewport 안으로 들어오지 않음
                    var pos = Camera.main.WorldToViewportPoint(hits[0].point);
                    // Ignores hits whose viewport x is within 5% of either screen edge.
                    if (pos.x > 0.05f && pos.x < 0.95f)
                    {
                        m_BallController.transform.position = new Vector3(hits[0].point.x, m_BallController.transform.position.y, m_BallController.transform.position.z);
                        // Moves only the x of the drag origin to the pointer, so sideways motion
                        // is never read as part of the vertical pull.
                        var dragStart = GetNormalizedMousePosition(Input.mousePosition);
                        m_DragStart.x = dragStart.x;
                        m_DragStartReal.x = Input.mousePosition.x;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Same positioning as UpdateInputX, then turns vertical drag into pull-back and throw; returns
    /// true only on the frame the ball is shot, letting the caller leave the input state.
    /// </summary>
    protected bool UpdateInput()
    {
        // Prevent click event behind UI..
        if (EventSystem.current.IsPointerOverGameObject() == false)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_DragStart = GetNormalizedMousePosition(Input.mousePosition);
                m_DragStartReal = Input.mousePosition;
                m_IsDown = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_IsDown = false;
            }

            if (m_IsDown == true)
            {
                // 공 x 움직이기.
                // 마우스로  바로 위치 바꾸기..
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit[] hits = Physics.RaycastAll(ray, 1000.0f, 1 << LayerMask.NameToLayer("StageFloor"));

                if (hits.Length > 0)
                {
                    // 뷰 좌표로 변경하고 조건에 만족해야 공을 x축 이동한다.
                    // 그렇지 않으면 ray에 맞은 포인트로 이동시켜도 viewport 안으로 들어오지 않음
                    var pos = Camera.main.WorldToViewportPoint(hits[0].point);
                    if (pos.x > 0.05f && pos.x < 0.95f)
                    {
                        m_BallController.transform.position = new Vector3(hits[0].point.x, m_BallController.transform.position.y, m_BallController.transform.position.z);
                        var dragStart = GetNormalizedMousePosition(Input.mousePosition);
                        m_DragStart.x = dragStart.x;
                        m_DragStartReal.x = Input.mousePosition.x;
                    }
                }
            }
        }

        // This block sits outside the UI check, so a drag already in progress keeps working while
        // the pointer passes over UI.
        if (m_IsDown == true)
        {
            var dragEnd = GetNormalizedMousePosition(Input.mousePosition);
            
            var dragDeltaY = m_DragStart.y - dragEnd.y; // 아래로 드래그 +, 위로 드래그 -
            // Step scales with drag size and frame time; e.g. a drag of 0.05 screen heights at
            // 0.016 s per frame adds 0.8 to the progress.
            var pullStep = Mathf.Abs(dragDeltaY) * 1000.0f * Time.deltaTime;

            // Dragging below the origin pulls the ball up and back: y eases up to 0.15 above
            // m_BallHeight and z moves to -0.15 (an absolute position, not an offset).
            if (dragDeltaY > 0)
            {
                m_BallLerp = Mathf.Clamp(m_BallLerp + pullStep, 0, 1);
                float y = DOVirtual.EasedValue(0, 0.15f, m_BallLerp, Ease.InQuart);
                float z = DOVirtual.EasedValue(0, -0.15f, m_BallLerp, Ease.Linear);
                m_BallController.transform.position = new Vector3(m_BallController.transform.position.x, y + m_BallHeight, z);
            }
            else if (m_BallLerp > 0.3f)
            {
                var releaseStep = Mathf.Abs(dragDeltaY) * 2500.0f * Time.deltaTime;
                m_BallLerp = Mathf.Clamp(m_BallLerp - releaseStep, 0, 1);
                float y = DOVirtual.EasedValue(0, 0.15f, m_BallLerp, Ease.InCubic);
                float z = DOVirtual.EasedValue(0, -0.15f, m_BallLerp, Ease.Linear);
                m_BallController.transform.position = new Vector3(m_BallController.transform.position.x, y + m_BallHeight, z);
            }
            else if (dragDeltaY <= -0.015f)
            {
                // Both drag ends are projected to world space at a depth equal to the negated
                // camera z, then flattened onto the floor plane.
                Vector3 viewStart = Camera.main.ScreenToWorldPoint(new Vector3(m_DragStartReal.x, m_DragStartReal.y, -Camera.main.transform.position.z));
                Vector3 viewEnd = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.main.transform.position.z));

                viewStart.y = 0;
                viewEnd.y = 0;

                Vector3 moveVector = viewEnd - viewStart;
                // Dividing x by 90 keeps the aim mostly forward; e.g. (9, 0, 1) becomes (0.1, 0,
                // 1), about (0.0995, 0, 0.995) after normalising.
                moveVector.x /= 90;
                moveVector.Normalize();

                var user = AppManager.Instance.User;
                m_BallController.Shot(moveVector, user.inventory.GetSpin());

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resets ball spin and the touch-spin origin; in gyro mode an already enabled gyro is switched
    /// off and back on before spin input starts.
    /// </summary>
    protected void InitSpin()
    {
        m_BallController.InitSpin();
        m_SpinDragStart = GetNormalizedMousePosition(Input.mousePosition);
        var spinType = AppManager.Instance.User.option.spinType;

        if (spinType == Option.SpinType.Gyro)
        {
            if (Input.gyro.enabled == true)
            {
                Input.gyro.enabled = false;
            }

            Input.gyro.enabled = true;
        }
    }

    /// <summary>
    /// Returns this frame's spin input (0 when there is none) after passing it to the ball together
    /// with the user's inventory spin value.
    /// </summary>
    protected float UpdateSpin()
    {
        var user = AppManager.Instance.User;

        float inputSpin = 0;
        var spinType = AppManager.Instance.User.option.spinType;
        if (spinType == Option.SpinType.Touch)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_SpinDragStart = GetNormalizedMousePosition(Input.mousePosition);
            }

            if (Input.GetMouseButton(0))
            {
                // The origin resets after every read, so touch spin is the horizontal pointer
                // movement since the previous frame, not since the press.
                inputSpin = GetNormalizedMousePosition(Input.mousePosition).x - m_SpinDragStart.x;
                m_BallController.Spin(inputSpin, user.inventory.GetSpin());

                m_SpinDragStart = GetNormalizedMousePosition(Input.mousePosition);
            }
        }
        else if (spinType == Option.SpinType.Gyro)
        {
            // Gyro spin is the y rotation rate scaled by 0.06.
            inputSpin = Input.gyro.rotationRateUnbiased.y * 0.06f;
            // 속도 조정..
            m_BallController.Spin(inputSpin, user.inventory.GetSpin());
        }

        return inputSpin;
    }

    /// <summary>
    /// Builds a 10-pin triangle: the head pin, then rows of 2, 3 and 4. Row r starts at the forward
    /// vector turned -30° about y times r gaps, which is half a gap left per row, so each row is
    /// centred; e.g. row 2 sits at x = -1, 0 and +1 gap.
    /// </summary>
    protected List<Vector3> Get10PinPositions()
    {
        float pinGap = 0.3048f;

        List<Vector3> positions = new List<Vector3>();
        positions.Add(m_PinStart.position);

        Vector3 offset = Quaternion.Euler(0, -30, 0) * Vector3.forward * pinGap;
        for (int i = 0; i < 2; i++)
        {
            positions.Add(m_PinStart.position + offset + Vector3.right * pinGap * i);
        }
        offset = Quaternion.Euler(0, -30, 0) * Vector3.forward * pinGap * 2;
        for (int i = 0; i < 3; i++)
        {
            positions.Add(m_PinStart.position + offset + Vector3.right * pinGap * i);
        }
        offset = Quaternion.Euler(0, -30, 0) * Vector3.forward * pinGap * 3;
        for (int i = 0; i < 4; i++)
        {
            positions.Add(m_PinStart.position + offset + Vector3.right * pinGap * i);
        }

        return positions;
    }
    
    /// <summary>
    /// Builds 100 positions: the head pin, twelve centred rows of 2 to 13 pins (90 pins), then a
    /// last row of 9.
    /// </summary>
    protected List<Vector3> GetPin100Positions()
    {
        float pinGap = 0.3048f;

        List<Vector3> positions = new List<Vector3>();
        positions.Add(m_PinStart.position);

        Vector3 offset = Vector3.zero;
        int row = 2;
        for (int i = 0; i < 12; i++)
        {
            offset = Quaternion.Euler(0, -30, 0) * Vector3.forward * pinGap * (i + 1);
            for (int j = 0; j < row; j++)
            {
                positions.Add(m_PinStart.position + offset + Vector3.right * pinGap * j);
            }

            row++;
        }

        // Moves one row further (start x -6.5 gaps), then 2.5 gaps right, so the 9 pins run from
        // -4 to +4 gaps and stay centred.
        offset += Quaternion.Euler(0, -30, 0) * Vector3.forward * pinGap;
        offset += Vector3.right * pinGap * 3 - Vector3.right * pinGap / 2;
        for (int i = 0; i < 9; i++)
        {
            positions.Add(m_PinStart.position + offset + Vector3.right * pinGap * i);
        }

        return positions;
    }

    /// <summary>
    /// Does nothing when the named material is not found; logs an error only when the material
    /// exists but no object tagged Lane does.
    /// </summary>
    protected void ChangeLane(string matName)
    {
        var mat = ResourceManager.Instance.GetLaneMaterial(matName);
        if (mat != null)
        {
            var lane = GameObject.FindWithTag("Lane");
            if (lane != null)
            {
                var renderer = lane.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.sharedMaterial = mat;
                }
            }
            else
            {
                Debug.LogError("not find lane");
            }
        }
    }

    // 클리어한 다음에 게임 재시작할 때 섞이지 않게 하려고..
    protected void SaveDefaultLane()
    {
        var lane = GameObject.FindWithTag("Lane");
        if (lane != null)
        {
            var renderer = lane.GetComponent<Renderer>();
            if (renderer != null)
            {
                m_LaneDefaultMat = renderer.sharedMaterial;
            }
        }
    }

    protected void ChangeDefaultLane()
    {
        if (m_LaneDefaultMat != null)
        {
            var lane = GameObject.FindWithTag("Lane");
            if (lane != null)
            {
                var renderer = lane.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.sharedMaterial = m_LaneDefaultMat;
                }
            }
        }
    }
}
