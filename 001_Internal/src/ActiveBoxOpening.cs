/// <summary>
/// Records one pending box opening on a board socket, holding either a candy box with its candy or
/// an egg box with its egg. Each constructor fills one pair. After that, the setters keep the two
/// sides exclusive by silently ignoring a candy-side value once the egg side is set, and the
/// reverse.
/// </summary>
public class ActiveBoxOpening
{
  private WidgetCandyBox m_candy_box;
  private Candy m_candy;
  private Egg m_egg;
  private WidgetEggBox m_egg_box;
  private WidgetBoardSocket m_socket;

  public ActiveBoxOpening(WidgetCandyBox candy_box, Candy candy, WidgetBoardSocket socket)
  {
    this.CandyBox = candy_box;
    this.Candy = candy;
    this.Socket = socket;
  }

  public ActiveBoxOpening(WidgetEggBox egg_box, Egg egg, WidgetBoardSocket socket)
  {
    this.EggBox = egg_box;
    this.Egg = egg;
    this.Socket = socket;
  }

  public WidgetCandyBox CandyBox
  {
    get
    {
      return this.m_candy_box;
    }
    set
    {
      // This checks the egg box, not the egg, so a candy box is refused only when an egg box is
      // already held.
      if (!(this.m_egg_box == null))
        return;
      this.m_candy_box = value;
    }
  }

  public Candy Candy
  {
    get
    {
      return this.m_candy;
    }
    set
    {
      if (this.m_egg != null)
        return;
      this.m_candy = value;
    }
  }

  public Egg Egg
  {
    get
    {
      return this.m_egg;
    }
    set
    {
      if (this.m_candy != null)
        return;
      this.m_egg = value;
    }
  }

  public WidgetEggBox EggBox
  {
    get
    {
      return this.m_egg_box;
    }
    set
    {
      if (!(this.m_candy_box == null))
        return;
      this.m_egg_box = value;
    }
  }

  public WidgetBoardSocket Socket
  {
    get
    {
      return this.m_socket;
    }
    set
    {
      this.m_socket = value;
    }
  }
}
