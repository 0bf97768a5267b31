using UnityEngine;

public class BlinkOrbPedestalsLogic : MonoBehaviour
{
    public BlinkOrbPedestalWB[] orbPedestals; // Ordered orb pedestals the player needs to cycle through
    public int[] blinkOrder; // The order the orb pedestals need to blink
    public float blinkDelay; // Time in between blinks
    public float cycleDelay; // Time in between cycles
    public string startGlobalFlag; // The global flag that will be set to start the puzzle
    public string endGlobalFlag; // The global flag that will be set at the end of the puzzle

    private bool _blinkOrbs;
    private int _blinkCount;
    private bool _inCycleDelay;
    private float _blinkTimestamp;

    private void Start()
    {
        for (int i = 0; i < orbPedestals.Length; i++)
            orbPedestals[i].OrbChangedEvent += OnOrbChanged;

        Refresh();
    }

    private void Update()
    {
        if (!_blinkOrbs)
            return;

        // There are two phases. Blinks come blinkDelay apart, and after the last one the logic
        // waits cycleDelay before starting over.
        float curDelay = _inCycleDelay ? cycleDelay : blinkDelay;
        if ((Game.Session.Lifetime(true) - _blinkTimestamp) >= curDelay)
        {
            if (_inCycleDelay)
            {
                // Ending the cycle delay blinks nothing, so the first blink of the next cycle
                // comes a further blinkDelay later.
                _blinkCount = 0;
                _blinkTimestamp = Game.Session.Lifetime(true);
                _inCycleDelay = false;
            }
            else
            {
                // blinkOrder holds zero-based indices into orbPedestals.
                orbPedestals[blinkOrder[_blinkCount]].Blink();
                _blinkCount++;
                _blinkTimestamp = Game.Session.Lifetime(true);
                if (_blinkCount >= blinkOrder.Length)
                    _inCycleDelay = true;
            }

            // The end flag is checked only when a timer step fires, so blinking stops at the next
            // step after it is set.
            if (Game.Session.Player.GetGlobalFlag(endGlobalFlag) != GameFlag.VALUE_NOT_SET)
                _blinkOrbs = false;
        }
    }

    private void Refresh()
    {
        // Blinking runs only while the start flag is set and the end flag is not.
        if (Game.Session.Player.GetGlobalFlag(startGlobalFlag) == GameFlag.VALUE_NOT_SET || Game.Session.Player.GetGlobalFlag(endGlobalFlag) != GameFlag.VALUE_NOT_SET)
            return;

        _blinkOrbs = true;
        _blinkTimestamp = Game.Session.Lifetime(true);
    }

    private void OnOrbChanged(BlinkOrbPedestalWB blinkOrbPedestal)
    {
        bool orbMissing = false;
        for (int i = 0; i < orbPedestals.Length; i++)
        {
            // A state of 0 counts as a missing orb. The start flag is set only when no pedestal
            // has state 0.
            if (orbPedestals[i].worldObject.playerData.state == 0)
                orbMissing = true;
        }

        if (!orbMissing)
        {
            Game.Session.Player.SetGlobalFlag(startGlobalFlag, 0);
            // Starts blinking right away, without waiting for the scene to restart.
            Refresh();
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < orbPedestals.Length; i++)
            orbPedestals[i].OrbChangedEvent -= OnOrbChanged;
    }
}
