namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// There is no JsonConverter here, so the numbers themselves matter.
/// </summary>
public enum LayerType
{
    //внутренние индексы для вызова слоев из кода (по гуе их быть не должно не при каких обстоятельствах)      
    LayerStartIndex = 0,
    /// <summary>
    /// This range and the two mapping ranges below each span 20 values: 0 to 19, 70 to 89 and 90 to
    /// 109.
    /// </summary>
    LayerMaxIndex = 19,

    //номера слоев по версии gui (отсюда далее вычисляются индексы для работы в бэкенде)
    LayerConvertToVirtual = 30,
    LayerFlickStick = 40,
    LayerMainWithShiftInherits = 50, //main и shift с inherit не заполнены

    MappingLayerStartIndex = 70,
    MappingLayerEndIndex = 89,
    MappingLockLayerStartIndex = 90,
    MappingLockLayerEndIndex = 109,

    JumpToLayerExecuted = 110,
    JumpToLayerExecutedDoubleActivator = 111,
    JumpToLayerExecutedTripleActivator = 112,
    JumpToLayerExecutedSingleToggleActivator = 113,

    Base = 150, //текущий base
    BaseCustom = 160, //кастомный base

    SlotManager = 170 //реальное управление слотами через layersmanager
}
