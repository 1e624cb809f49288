// ZombieAnimationEvent 가 애니메이션 이벤트를 전달하는 대상
public interface IZombieAnimationEvent
{
    /// <summary>
    /// Called by ZombieAnimationEvent; renaming a member means changing that caller too.
    /// </summary>
    void AddAnimationEffect();
    void DeadAnimationEnded();
    void Attack();
}
