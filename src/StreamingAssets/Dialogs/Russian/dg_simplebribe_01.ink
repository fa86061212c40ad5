# encounter
# bribe
# fight
VAR exit = ""
VAR first_opponent = "cop"
VAR bribeAmount = 0
VAR money = 0
cop: Полиция. На вас жалуются.
cop: {bribeAmount} и нас здесь не было.
* [Заплатить]
    ~ exit = "bribe"
    player: Держи.
    cop: Приятно иметь дело.
* [Драться]
    ~ exit = "fight"
    player: Убирайтесь.
    cop: Сам напросился.
-> END
