// Stand-in for the enumerations of the Exontrol Gantt ActiveX control (interop EXGANTTLib): the
// members the add-on names. The stand-in keeps the values; only UnitEnum changes what it draws.
namespace EXGANTTLib
{
    public enum AlignmentEnum { LeftAlignment = 0, CenterAlignment = 1, RightAlignment = 2 }
    public enum AppearanceEnum { exNone = 0, exFlat = 1, exSunken = 2, exRaised = 3, Etched = 4, exAppearanceFlat3D = 5 }
    public enum GridLinesEnum { exNoLines = 0, exAllLines = -1, exHLines = -2, exVLines = 1 }
    public enum ItemBarPropertyEnum { exBarToolTip = 5, exBarPercent = 10, exBarShowPercentCaption = 12, exBarAlignPercentCaption = 13, exBarCellVisible }
    public enum LinkPropertyEnum { exLinkColor = 4, exLinkEndPos = 9 }
    public enum OverviewVisibleEnum { exHide = 0, exShow = -1, exOverviewShown = 1, exAboveChart = 2 }
    public enum OverviewZoomEnum { exDisableOverviewZoom = 0, exAlwaysZoom = 1, exAllowChangeTimePeriodAndUnitInterval = 2 }
    public enum PatternEnum { exPatternEmpty = 0, exPatternSolid = 1, exPatternDot = 2, exPatternShadow = 3, exPatternNDot = 4, exPatternFDiagonal = 5, exPatternBDiagonal = 6, exPatternDiagCross = 7, exPatternVertical = 8, exPatternHorizontal = 9, exPatternCross = 10, exPatternBrick = 11, exPatternYard = 12, exPatternBox = 32 }
    public enum ShapeBarEnum { exShapeBarRectangle = 1, exShapeBarShortArrowLeft = 26 }
    public enum ShapeCornerEnum { exShapeCornerNone = 0, exShapeCornerContinue = 30 }
    public enum SortOnClickEnum { exNoSort = 0, exDefaultSort = -1, exNoSortOnClick = 1 }
    public enum UnitEnum { exYear = 0, exHalfYear = 1, exQuarterYear = 2, exMonth = 16, exThirdMonth = 17, exWeek = 256, exDay = 4096, exHour = 65536, exMinute = 1048576, exSecond = 16777216 }
}
