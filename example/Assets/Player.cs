using Engine;

class Player : Behaviour
{
    void Jump()
    {
        body.AddForce(10);
#if WITH_SOUND
        var jumpSound = new Sound();
#endif
    }
}
