// Stand-in switch for ad fill: false = no ad available anywhere (edu.Ka videos and every ad SDK stand-in).
public static class AdFill {
    public static bool Available = true;
}
