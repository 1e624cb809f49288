// 광고 플랫폼별 존 아이디와 광고 종류
public class AdZoneIdType {
    public string zoneId;
    public EAdsType adType;

    public AdZoneIdType(string zoneId, EAdsType adType) {
        this.zoneId = zoneId;
        this.adType = adType;
    }
}

/// <summary>
/// Interstitial is value 0, so an unset EAdsType holds it.
/// </summary>
public enum EAdsType {
    Interstitial,
    RewardedVideo,
}

public enum EAdsResult {
    Finished,
    Skipped,
    Failed,
}

/// <summary>
/// Ready is value 0, the default of an unset EAdsReadyState.
/// </summary>
public enum EAdsReadyState {
    Ready,
    NotReady,
}
