/// <summary>
/// Ordered club kinds. The members take default sequential values, so comparing them sorts clubs as
/// driver, woods, hybrids, irons, wedges, then putter, and Undefined is zero.
/// </summary>
public enum ClubOrder
{
    Undefined,

    Driver,

    Wood2,
    Wood3,
    Wood4,
    Wood5,
    Wood6,
    Wood7,
    Wood8,
    Wood9,

    Hybrid1,
    Hybrid2,
    Hybrid3,
    Hybrid4,
    Hybrid5,
    Hybrid6,
    Hybrid7,
    Hybrid8,
    Hybrid9,

    Iron1,
    Iron2,
    Iron3,
    Iron4,
    Iron5,
    Iron6,
    Iron7,
    Iron8,
    Iron9,

    PW,
    GW,
    SW,
    LW,
    W50,
    W52,
    W54,
    W56,
    W58,
    PW60,
    W64,

    Putter
}
