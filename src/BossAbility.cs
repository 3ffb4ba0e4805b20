/*
 * Keeps a boss near where it spawned. AbilityStart leaves a marker object at the spawn point under
 * the map marks container. On each Act, a boss that is not aggressive and has moved more than 20
 * units from the marker is sent back to it. actionSound plays on every Act when both it and an
 * audio source exist.
 */
using UnityEngine;


public class BossAbility : PassiveAbility
{
    Transform startPos;

    AgressiveAbility agressiveAbility;
    PathFindAbility pathFindAbility;

    public AudioClip actionSound;

    public override void AbilityStart()
    {
        base.AbilityStart();
        startPos = new GameObject("BossStartPos").transform;
        startPos.position = transform.position;
        startPos.SetParent(eslrqLhtkPv4284Nm5090X2391.GameManager.Instance.mapMarksContainer);

        agressiveAbility = GetAbility<AgressiveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();
    }

    public override void Act()
    {
        base.Act();
        if (!agressiveAbility.activated)
        {
            float distance = Vector3.Distance(animal.transform.position, startPos.position);
            if (distance > 20)
            {
                pathFindAbility.target = startPos;
                agressiveAbility.activated = false;
            }
        }

        if (animal.audioSource && actionSound)
        {
            animal.audioSource.PlayOneShot(actionSound);
        }
    }
}
