using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Wind-direction picker. The handle is snapped onto a circle of radius MovementRange around
    /// its start position, and the angle is kept in whole degrees.
    /// </summary>
    public class WeatherSettingJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {

        public enum AxisOption
        {
            // Options for which axes to use
            Both,
            OnlyHorizontal,
            OnlyVertical
        }

        public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
        /// <summary>
        /// The circle radius in local units. It is also the divisor that scales axis output to
        /// -1..1.
        /// </summary>
        public int MovementRange = 92;
        public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
        public string verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input

        Vector3 m_StartPos;
        Vector3 m_GlobalStartPos;

        bool m_UseX; // Toggle for using the x axis
        bool m_UseY; // Toggle for using the Y axis
        CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

        // 텍스트
        public Text text_direction_value;
        public Text[] text_main_directions = new Text[4];

        // 이미지
        public Image image_arrow;

        // 현재 단계
        private int angle;

        // 카메라 컴포넌트
        public Camera _camera;

        // 주요 풍향
        string[] string_direction = new string[16];

        void OnEnable()
        {
            CreateVirtualAxes();
        }

        void Start()
        {
            m_StartPos = transform.localPosition;
            // Screen-space centre, used by OnDrag to make pointer positions relative to the
            // joystick.
            m_GlobalStartPos = _camera.WorldToScreenPoint(transform.position);

            // 이전 풍향 설정
            angle = (int)PlayerPrefs.GetFloat("WEATHER_WIND_DIRECTION");
            // For example, 90 degrees puts the handle at offset (0, 92).
            transform.localPosition = m_StartPos + new Vector3(MovementRange * Mathf.Cos(angle * Mathf.PI / 180.0f), MovementRange * Mathf.Sin(angle * Mathf.PI / 180.0f), 0.0f);

            Init();
            UpdateView();
        }

        void Init()
        {
            string_direction[0] = "E";
            string_direction[1] = "ENE";
            string_direction[2] = "NE";
            string_direction[3] = "NNE";
            string_direction[4] = "N";
            string_direction[5] = "NNW";
            string_direction[6] = "NW";
            string_direction[7] = "WNW";
            string_direction[8] = "W";
            string_direction[9] = "WSW";
            string_direction[10] = "SW";
            string_direction[11] = "SSW";
            string_direction[12] = "S";
            string_direction[13] = "SSE";
            string_direction[14] = "SE";
            string_direction[15] = "ESE";
        }

        // 이미지 회전
        void UpdateView()
        {
            int calc_degree = angle;

            // Atan2 yields -180..180, which is mapped to 0..359; for example, -90 becomes 270.
            if (calc_degree < 0)
                calc_degree += 360;

            image_arrow.transform.eulerAngles = new Vector3(0, 0, calc_degree);

            // 선택된 주요 풍향 흰색에서 노란색으로 변환
            int idx = calc_degree / 90;
            // 16 sectors of 22.5 degrees, counterclockwise from east, each starting at its
            // direction. For example, 20 is still "E" and 100 is "N".
            int dir_idx = (int)(calc_degree / 22.5f);

            // Highlights quadrant label idx and, for angles between main directions, the next
            // label too. Incrementing i skips resetting that label to white; for example, 100
            // highlights labels 1 and 2.
            for (int i = 0; i < 4; i++)
            {
                // 기본 색상 
                text_main_directions[i].color = Color.white;

                // 각도가 90도 이상일 경우 주 방향을 바꿔준다.
                if (i == idx)
                {
                    // 노란색으로 변하는 텍스트
                    text_main_directions[i].color = g.gl.Yellow;

                    // 이후 진행 방향이 다음 텍스트로 넘겨저 있어야한다.
                    if (calc_degree % 90 > 0)
                        text_main_directions[(++i) % 4].color = g.gl.Yellow;
                }
            }

            text_direction_value.text = string_direction[dir_idx];
        }

        void UpdateVirtualAxes(Vector3 value)
        {
            // Both axes end up as (value - start) / MovementRange. For example, the handle 92
            // units right gives horizontal 1.
            var delta = m_StartPos - value;
            delta.y = -delta.y;
            delta /= MovementRange;
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Update(-delta.x);
            }

            if (m_UseY)
            {
                m_VerticalVirtualAxis.Update(delta.y);
            }
        }

        void CreateVirtualAxes()
        {
            // set axes to use
            m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

            // create new axes based on axes to use
            if (m_UseX)
            {
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
            }
        }

        public void OnDrag(PointerEventData data)
        {
            // 화면 비율에 따라 좌표가 다르기 때문에 좌표 변경
            data.position = new Vector2(data.position.x - m_GlobalStartPos.x, data.position.y - m_GlobalStartPos.y);

            // 원의 범위를 넘지 않게끔
            transform.localPosition = m_StartPos + Vector3.ClampMagnitude(new Vector3(data.position.x, data.position.y, 0.0f) - m_StartPos, MovementRange);

            GetAngle();

            // The clamped position only feeds GetAngle. This overwrites it so the handle always
            // sits on the rim.
            transform.localPosition = m_StartPos + new Vector3(MovementRange * Mathf.Cos(angle * Mathf.PI / 180.0f), MovementRange * Mathf.Sin(angle * Mathf.PI / 180.0f), 0.0f);

            UpdateVirtualAxes(transform.localPosition);
            UpdateView();
        }

        void GetAngle()
        {
            // The cast truncates toward zero, so 44.9 becomes 44.
            angle = (int)(Mathf.Atan2(transform.localPosition.y - m_StartPos.y, transform.localPosition.x - m_StartPos.x) * 180.0f / Mathf.PI);
        }

        public void OnPointerUp(PointerEventData data)
        {
            // Release reports 0 on both axes, but the handle stays where it was.
            UpdateVirtualAxes(m_StartPos);
        }

        public void OnPointerDown(PointerEventData data) { }

        /// <summary>
        /// Removes the axes registered in OnEnable, so each enable and disable pair adds and
        /// removes them once.
        /// </summary>
        void OnDisable()
        {
            // remove the joysticks from the cross platform input
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Remove();
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis.Remove();
            }
        }
    }
}
