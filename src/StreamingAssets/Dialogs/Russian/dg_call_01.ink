# phone
# accept
# decline
VAR exit = ""
VAR first_opponent = "boss"
boss: Могу одолжить денег на войну с бандами.
boss: Договорились?
* [Договорились.]
    ~ exit = "accept"
    player: Договорились.
    boss: Деньги уже в пути.
* [Нет, спасибо.]
    ~ exit = "decline"
    player: Нет, спасибо.
    boss: Как знаешь.
-> END
