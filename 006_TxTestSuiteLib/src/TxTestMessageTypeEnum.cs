namespace TxTestSuiteLib
{
  /// <summary>
  /// Kind of a status line sent to TxTestSuite.LogStatusHandler.
  /// </summary>
  public enum TxTestMessageTypeEnum
  {
    Message,
    StartedTest,
    FinishedTest,
    FailedTest,
    FinishedAllFail,
    FinishedAllSuccess
  }
}
