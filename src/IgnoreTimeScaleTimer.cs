using UnityEngine;

/// <summary>
/// Measures elapsed time from Time.realtimeSinceStartup, so it keeps counting when Time.timeScale
/// is 0. A start time of 0 means stopped.
/// </summary>
public class IgnoreTimeScaleTimer : MonoBehaviour
{
    float m_fStartTime; // 시작한 시간
    float m_fLastPauseTime; // 마지막 Pause 시각

    // 타이머 시작
    public void Play()
    {
        // 이건 미리 저장 해둔 시간
        m_fStartTime = Time.realtimeSinceStartup;
        m_fLastPauseTime = 0.0f;
    }

    // 타이머 정지
    public void Stop()
    {
        // time이 0 이면 isPlaying == false
        // Play 호출하지 않고 바로 time에 접근시도하면 0 리턴.
        this.m_fStartTime = 0;
        this.m_fLastPauseTime = 0;
    }

    // Timer의 동작을 일시적으로 정지
    public void Pause()
    {
        // Pause 타임 시각 갱신
        this.m_fLastPauseTime = Time.realtimeSinceStartup;
    }

    // 정지된 Timer 다시 시작
    public void Resume()
    {
        // 마지막 Pause 된 시간만큼 m_fStartTime에 더해준다.
        if (m_fLastPauseTime > 0.0f)
        {
            // The start moves forward by the paused span. For example, start 10 s, pause 15 s,
            // resume 18 s gives a start of 13, so time still reads 5 and counts on from there.
            this.m_fStartTime += Time.realtimeSinceStartup - this.m_fLastPauseTime;
            this.m_fLastPauseTime = 0.0f;
        }
    }

    // 타이머 시작상태 확인
    public bool IsPlaying
    {
        get
        {
            return m_fStartTime > 0.0f;
        }
    }

    // 타이머 재생시간 가져오기
    public float time
    {
        get
        {
            if (m_fStartTime > 0.0f)
            {
                // While paused, the reading stays frozen at the pause moment.
                return (m_fLastPauseTime > 0.0f ? m_fLastPauseTime : Time.realtimeSinceStartup) - m_fStartTime;
            }
            return 0.0f;
        }
    }
}
