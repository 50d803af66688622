/// <summary>
/// A step of SoundMgr's command queue; the head command runs every frame until Run returns true.
/// </summary>
public abstract class SoundCommand
{
    public abstract bool Run(float dt);
}
