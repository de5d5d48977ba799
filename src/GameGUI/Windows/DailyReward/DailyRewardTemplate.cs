using Data;
using Game.Auxiliary;

namespace GameGUI.Windows.DailyReward {
  public class DailyRewardTemplate {
    // Обратный отсчёт, не хранится в модели состояния.
    public int duration;

    // Цена покупки ежедневной награды.
    public RecompenseHelper price;

    // Субъект ежедневной награды.
    public string quest;

    // Если слот заполнен, значит награза ежедневная, если -1 "Другие Награды"
    public int slot;

    // Изображение специального предложения.
    public string picture;

    // Позиция свечения
    public Position2D glow_pos;

    // Позиция свечения при открытой информации
    public Position2D glow_pos_info;
  }
}
